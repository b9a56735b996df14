/*
 * Pairs a name with a callback; the finalizer clears both fields when the garbage collector
 * reclaims the object.
 */
using UnityEngine;
using System;


public class QueueAction
{
    public string name;
    public System.Action action;
    public QueueAction(string name, System.Action action)
    {
        this.name = name;
        this.action = action;
    }
    ~QueueAction()
    {
        name = null;
        action = null;
    }
}
