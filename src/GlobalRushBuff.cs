/*
 * A global rush that doubles the speed of every racing car for its lifetime, 45 by default, with
 * its own music and track effect. Each tick it walks all cars: a racing car without the
 * GlobalRushBuff tag is tagged and doubled, and a tagged car that stopped racing is untagged and
 * halved. A car is therefore doubled at most once, however many ticks pass. Finishing halves every
 * tagged car and switches the music back. The Simulate methods do the same tag and speed work
 * without audio, views or events.
 */
using System;
using Framework;
using UnityEngine;
public class GlobalRushBuff : GlobalBuffComponent
{
    private GameObject _buffEffectGo;
    
    public GlobalRushBuff() : base()
    {
        Survive = 45;
        Name = "GlobalRushBuff";
    }

    public GlobalRushBuff(int survive) : base()
    {
        Name = "GlobalRushBuff";
        Survive = survive;
    }

    public override void m_OnBuffStart()
    {
        base.m_OnBuffStart();
        AudioManager.Instance.StopAllBGM();
        // Music index 5 plays during the rush, and index 6 plays after it ends.
        AudioManager.Instance.PlayBGM(AudioAssetInfo.GetLoadPathFromIndex(5));
        Main.Instance.CarGroup.RefreshCarsSpeedTail();
        if (!_buffEffectGo)
        {
            // The track effect is requested only when none is held, and it is stored when the load
            // callback runs.
            Main.Instance.PlayEffect("Effect/buff3/paodao",(prefab) => {
            _buffEffectGo = prefab;
            });
        }
    }

    public override void m_DoBuffEffect(float deltaTime)
    {
        base.m_DoBuffEffect(deltaTime);
        foreach (var c in Main.Instance.GamePlayer.CarMgr.AllCars)
        {
            if (c == null) continue;
            if (c.CarState == eCarState.Racing)
            {
                if (!c.VerifyGlobalBuffTag("GlobalRushBuff"))
                {
                    // Example: a racing car with base speed 100 goes to 200 and gets a speed tail.
                    // If it stops racing, it returns to 100.
                    c.AddGlobalBuffTag("GlobalRushBuff");
                    c.CarSpeed *= 2f;

                    Main.Instance.CarGroup.GetRacingCarView(c).ShowSpeedTail();
                    Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
                }
            }
            else
            {
                if (c.VerifyGlobalBuffTag("GlobalRushBuff"))
                {
                    c.RemoveGlobalBuffTag("GlobalRushBuff");
                    c.CarSpeed /= 2f;
                    Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
                }
            }
        }
    }

    public override void m_OnBuffFinish()
    {
        base.m_OnBuffFinish();
        foreach (var c in Main.Instance.GamePlayer.CarMgr.AllCars)
        {
            if (c == null) continue;
            // Cars that are untagged when the rush ends, such as ones that were not racing at its
            // last tick, keep their speed.
            if (c.VerifyGlobalBuffTag("GlobalRushBuff"))
            {
                c.RemoveGlobalBuffTag("GlobalRushBuff");
                c.CarSpeed /= 2f;
            }
        }
        AudioManager.Instance.StopAllBGM();
        AudioManager.Instance.PlayBGM(AudioAssetInfo.GetLoadPathFromIndex(6));
        Main.Instance.GamePlayer.OnCarSpeedChange.Invoke();
        Main.Instance.CarGroup.RefreshCarsSpeedTail();
        if (_buffEffectGo)
        {
            // The effect object is destroyed after a 5 s delay, while the reference is dropped at
            // once.
            UnityEngine.Object.Destroy(_buffEffectGo, 5f);
            _buffEffectGo = null;
        }
    }

    public override void SimulateOnBuff()
    {
        base.SimulateOnBuff();
        foreach (var c in Main.Instance.GamePlayer.CarMgr.AllCars)
        {
            if (c == null) continue;
            if (c.CarState == eCarState.Racing)
            {
                if (!c.VerifyGlobalBuffTag("GlobalRushBuff"))
                {
                    c.AddGlobalBuffTag("GlobalRushBuff");
                    c.CarSpeed *= 2f;
                }
            }
            else
            {
                if (c.VerifyGlobalBuffTag("GlobalRushBuff"))
                {
                    c.RemoveGlobalBuffTag("GlobalRushBuff");
                    c.CarSpeed /= 2f;
                }
            }
        }
    }

    public override void SimulateFinishBuff()
    {
        base.SimulateFinishBuff();
        foreach (var c in Main.Instance.GamePlayer.CarMgr.AllCars)
        {
            if (c == null) continue;
            if (c.VerifyGlobalBuffTag("GlobalRushBuff"))
            {
                c.RemoveGlobalBuffTag("GlobalRushBuff");
                c.CarSpeed /= 2f;
            }
        }
    }
}
