/*
 * Keeps one RacingCarView for each car that is out racing. Each view is created through a
 * callback, added, positioned, and marked with a race-start effect. Views are found or destroyed
 * by matching their Car reference. RefreshCarsSpeedTail walks every racing car and shows its speed
 * tail while the car has a local rush buff or a global rush buff is active.
 */
using UnityEngine;
using System.Collections.Generic;
///<summary>
/// 赛跑元素的生成 控制类 
///</summary>
public class CarGroupView : MonoBehaviour
{

    List<RacingCarView> _racingCars = new List<RacingCarView>();

    public void AddRacingCar(Car car)
    {
        RacingCarView.CreateCarView(car, view =>
        {
            // The view is listed only when creation completes, so GetRacingCarView returns null
            // for the car until then.
            _racingCars.Add(view);
            view.UpdateCarPosition();
            Main.Instance.PlayEffect("Effect/BeginRace/BeginRace", go =>
            {
                go.transform.position = view.transform.position;
            });
        });
    }

    public RacingCarView GetRacingCarView(Car car)
    {
        return _racingCars.Find(v => v.Car == car);
    }

    public void RemoveRacingCar(Car car)
    {
        // A car with no view is ignored, so removing a car twice is harmless.
        var view = _racingCars.Find(v => v.Car == car);
        if (view)
        {
            _racingCars.Remove(view);
            Destroy(view.gameObject);
        }
    }

    public void RefreshCarsSpeedTail()
    {
        // A single global rush buff, when present, makes every racing car show its tail.
        GlobalRushBuff global = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff") as GlobalRushBuff;
        for (int i = 0; i < Main.Instance.GamePlayer.CarMgr.AllCars.Length; i++)
        {
            Car car = Main.Instance.GamePlayer.CarMgr.AllCars[i];
            if (car != null && car.CarState == eCarState.Racing)
            {
                var carView = Main.Instance.CarGroup.GetRacingCarView(car);
                if (carView)
                {
                    LocalRushBuff local = car.GetLocalBuff("LocalRushBuff") as LocalRushBuff;
                    if (local != null || global != null)
                    {
                        carView.ShowSpeedTail();
                    }
                    else
                    {
                        carView.HideSpeedTail();
                    }
                }
            }
        }
    }
}
