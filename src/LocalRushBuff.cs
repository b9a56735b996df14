/*
 * A rush for one car with a survive time of 1.5. The first tick stores the car and doubles its
 * speed, and finishing halves it again, for example 100, then 200, then 100. Disabling halves the
 * stored car's speed and enabling doubles it, so a paused buff leaves the base speed in place.
 */
using Framework;
using UnityEngine;

public class LocalRushBuff : BuffComponent
{
    private bool isFirstEffect = true;
    private Car _car;
    public LocalRushBuff() : base()
    {
        Survive = 1.5f;
        Name = "LocalRushBuff";
    }

    public override void m_OnBuffStart()
    {
        base.m_OnBuffStart();
        Main.Instance.CarGroup.RefreshCarsSpeedTail();
    }

    public override void m_DoBuffEffect(float deltaTime, Car car, params object[] param)
    {
        base.m_DoBuffEffect(deltaTime, car, param);
        // The car is known only from the first tick, so until then Disable, Enable and Finish
        // change no speed.
        if (isFirstEffect)
        {
            _car = car;
            _car.CarSpeed *= 2f;
            isFirstEffect = false;
            Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
        }
    }

    public override void m_OnBuffFinish()
    {
        base.m_OnBuffFinish();
        if (_car != null)
        {
            _car.CarSpeed /= 2f;
            _car = null;
        }
        Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
        Main.Instance.CarGroup.RefreshCarsSpeedTail();
    }

    public override void DisableBuff()
    {
        base.DisableBuff();
        if (_car != null)
        {
            _car.CarSpeed /= 2f;
        }
    }

    public override void EnableBuff()
    {
        base.EnableBuff();
        if (_car != null)
        {
            _car.CarSpeed *= 2f;
        }
    }
}
