/*
 * Keeps the delayed actions of the game: each one given is Init'ed and then Updated once a frame
 * until it is dead. An action added during a frame's Updates is first updated on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayActionManager : MonoBehaviour
{
    private static DelayActionManager _instance;

    private readonly List<DelayActionBase> _actions = new List<DelayActionBase>();

    public static DelayActionManager Instance
    {
        get { return _instance; }
    }

    public static DelayActionManager CreateInstance(GameObject target)
    {
        if (!_instance)
        {
            if (!target)
            {
                target = new GameObject("DelayActionManager");
            }
            _instance = target.GetComponent<DelayActionManager>();
            if (!_instance)
            {
                _instance = target.AddComponent<DelayActionManager>();
            }
        }
        return _instance;
    }

    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// An action that is already dead (a condition true at construction) is not kept.
    /// </summary>
    public void AddDelayAction(DelayActionBase action)
    {
        action.Init();
        if (!action.dead)
        {
            _actions.Add(action);
        }
    }

    void Update()
    {
        int count = _actions.Count;
        for (int i = 0; i < count; i++)
        {
            if (!_actions[i].dead)
            {
                _actions[i].Update();
            }
        }
        _actions.RemoveAll(a => a.dead);
    }
}
