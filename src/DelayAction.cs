/*
 * Small deferred-action objects: each holds an action and, as its Update is called again and
 * again, runs it once its own condition holds (a frame count, elapsed real time, a predicate or
 * the next frame), then clears the action and sets dead. SimpleLoopAction never sets dead and
 * instead repeats its action at a fixed real-time interval. Init resets the start point for the
 * types that override it, so it belongs before the first Update.
 */
using System;
using UnityEngine;

public class DelayActionBase
{
    public DelayActionBase(string name, System.Action action)
    {
        this.name = name;
        dead = false;
        // hash holds the object's default hash code, giving each instance an identity value.
        hash = GetHashCode();
        this.action = action;
    }


    public string name
    {
        get;
        protected set;
    }

    public int hash
    {
        get;
        protected set;
    }

    public virtual void Init()
    {
    }

    public virtual void Update()
    {
    }

    public bool dead
    {
        get;
        protected set;
    }

    public Action action
    {
        get;
        protected set;
    }
}

public class DelayByFrames : DelayActionBase
{
    int _max;
    int _ct;

    public DelayByFrames(int frames, System.Action action) : base("DelayToNextFrame", action)
    {
        // Counts are clamped to at least 1; with frames 3 the action runs on the third Update
        // after Init.
        _max = frames < 1 ? 1 : frames;
    }

    public override void Init()
    {
        _ct = 0;
    }

    public override void Update()
    {
        ++_ct;
        if (_ct >= _max)
        {
            action();
            action = null;
            dead = true;
        }
    }
}

public class DelayBySeconds : DelayActionBase
{
    float _start;
    float _max;

    public DelayBySeconds(float seconds, System.Action action) : base("DelayBySeconds", action)
    {
        // Timing starts at construction, not at Init, and uses real time so time scale has no
        // effect; delays below 0.1 become 0.1.
        _start = Time.realtimeSinceStartup;
        _max = seconds < 0.1f ? 0.1f : seconds;
    }

    public override void Update()
    {
        if (Time.realtimeSinceStartup - _start >= _max)
        {
            action();
            action = null;
            dead = true;
        }
    }
}

public class DelayForCondition : DelayActionBase
{
    System.Func<bool> _condition;

    public DelayForCondition(System.Func<bool> condition, System.Action action) : base("DelayToNextFrame", action)
    {
        _condition = condition;
        // A condition already true at construction runs the action at once, so the object is dead
        // before any Update.
        if (_condition())
        {
            action();
            _condition = null;
            this.action = null;
            dead = true;
        }
    }

    public override void Update()
    {
        if (_condition())
        {
            action();
            _condition = null;
            action = null;
            dead = true;
        }
    }
}


public class DelayToNextFrame : DelayActionBase
{
    bool _init;

    public DelayToNextFrame(System.Action action) : base("DelayToNextFrame", action)
    {
    }

    public override void Init()
    {
        _init = true;
    }

    public override void Update()
    {
        // After Init the first Update only clears the flag, so the action runs on the second
        // Update; without Init it runs on the first.
        if (_init)
        {
            _init = false;
            return;
        }

        action();
        action = null;
        dead = true;
    }
}

public class SimpleLoopAction : DelayActionBase
{
    float lastRunTime;
    float interval;

    public SimpleLoopAction(System.Action action, float interval) : base("SimpleLoopAction", action)
    {
        this.interval = interval;
    }

    public override void Init()
    {
        lastRunTime = Time.realtimeSinceStartup;
    }

    public override void Update()
    {
        float time = Time.realtimeSinceStartup - lastRunTime;
        // lastRunTime is reset before the action runs, so each interval is measured from the
        // previous run.
        if (time >= interval)
        {
            lastRunTime = Time.realtimeSinceStartup;
            action();
        }

    }

}
