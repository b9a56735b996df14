/*
 * Runs queued actions one at a time: an action added while none runs starts at once, the others
 * wait in order, and each waits until the running one calls Next. At most QueueLimit actions wait;
 * one more is dropped with a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public static class QueueActionManager
{
    public static int QueueLimit = 10;

    static readonly Queue<QueueAction> _waiting = new Queue<QueueAction>();
    static bool _running;

    public static void AddAction(string name, System.Action action)
    {
        AddAction(new QueueAction(name, action));
    }

    public static void AddAction(QueueAction queueAction)
    {
        if (!_running)
        {
            run(queueAction);
        }
        else if (_waiting.Count < QueueLimit)
        {
            _waiting.Enqueue(queueAction);
        }
        else
        {
            Debug.LogWarning("*** QueueActionManager : queue full, dropped " + queueAction.name);
        }
    }

    /// <summary>
    /// Called by the running action when it is done: starts the next waiting one, if any.
    /// </summary>
    public static void Next()
    {
        if (_waiting.Count > 0)
        {
            run(_waiting.Dequeue());
        }
        else
        {
            _running = false;
        }
    }

    static void run(QueueAction queueAction)
    {
        _running = true;
        if (queueAction.action != null)
        {
            queueAction.action();
        }
    }
}
