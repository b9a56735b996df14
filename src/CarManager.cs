/*
 * Owns the car slots and the buffs, and simulates offline earnings. AllCars is indexed by slot,
 * and each car's SlotIndex mirrors its position there. RacingCars and StandByCars are snapshots
 * rebuilt only by UpdateCarList, so callers must call it after adding, moving or re-stating cars.
 * Update ticks every racing car and then the global buffs each frame. GenerateMoneyWhenPaused
 * splits an offline period at each buff's expiry and sums the racing cars' earnings for each
 * piece.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// 车辆的管理类
/// </summary>
public class CarManager
{
	/// <summary>
	/// Slot array where null means an empty slot. Only the first MaxParkingSpaceCap entries are
	/// offered by findPlace.
	/// </summary>
	public Car[] AllCars = new Car[15];
	List<Car> _racingCars = new List<Car>();

	public List<Car> RacingCars
	{
		get { return _racingCars; }
	}

	/// <summary>
	/// 待机中的车辆列表
	/// </summary>
	List<Car> _standByCars = new List<Car>();
	/// <summary>
	/// 待机中的车辆列表
	/// </summary>
	public List<Car> StandByCars
	{
		get { return _standByCars; }
	}

	public List<Car> GetRacingCars()
	{
		return _racingCars;
	}

	List<GlobalBuffComponent> _buffComponents = new List<GlobalBuffComponent>();

	public void AddGlobalBuffComponent(GlobalBuffComponent buff)
	{
		_buffComponents.Add(buff);
		buff.m_OnBuffStart();
	}
	public void RemoveGlobalBuffComponent(GlobalBuffComponent buff)
	{
		_buffComponents.Remove(buff);
		// The removed callback runs only for a buff that is still live. Expired or dead buffs get
		// m_OnBuffFinish from UpdateGlobalBuff instead.
		if(buff.Enable && buff.Survive > 0f && ! buff.Dead)
		{
			buff.m_OnBuffRemoved();
		}
	}

	public GlobalBuffComponent GetGlobalBuff(string BuffName)
	{
		if (_buffComponents.Count > 0)
		{
			// Returns the first buff with that name, so a duplicate name is never found.
			return _buffComponents.Find(b => b.Name == BuffName);
		}
		return null;
	}

	public BuffSaveData[] GetGlobalBuffSaveData()
	{
		BuffSaveData[] datas = new BuffSaveData[_buffComponents.Count];
		for (int i = 0; i < _buffComponents.Count; i++)
		{
			datas[i] = _buffComponents[i].GetSaveData();
		}
		return datas;
	}

	public void RecoverGlobalBuffFromSaveData(BuffSaveData[] buffDatas)
	{
		_buffComponents.Clear();
		for (int i = 0; i < buffDatas.Length; i++)
		{
			// Recreates each buff from its stored type name. Unlike AddGlobalBuffComponent, this
			// does not call m_OnBuffStart; StartAllOfflineBuff does that afterwards.
			GlobalBuffComponent buff = Activator.CreateInstance(Type.GetType(buffDatas[i].typeName)) as GlobalBuffComponent;
			buff.RecoverFromSaveData(buffDatas[i]);
			_buffComponents.Add(buff);
		}
	}


	/// <summary>
	/// 启动所有的buff<br/>
	/// 游戏离线的时候才会调用到
	/// </summary>
	/// <param name="seconds"></param>
	public void StartAllOfflineBuff(float seconds)
	{
		for(int i = 0;i < _buffComponents.Count;i++)
		{
			// Restarts a buff only if more than 5 seconds of its life remain after the offline
			// time. For example, a buff with 100 s of life restarts after 90 s offline (95 < 100)
			// but not after 96 s.
			if(seconds + 5f < _buffComponents[i].GetSurvive())
			{
				_buffComponents[i].m_OnBuffStart();
			}
		}
	}

	/// <summary>
	/// Sorts the live buffs by remaining life and adds up money one time interval at a time,
	/// finishing each buff as its interval ends. For example, with seconds = 100 and buffs of 30 s
	/// and 60 s, it earns for 0–30 with both buffs, finishes the first, earns for 30–60 with the
	/// second, finishes it, and then earns 60–100 unbuffed. If seconds were 50 instead, it would
	/// earn 0–30 and then 30–50 and stop.
	/// </summary>
	public float GenerateMoneyWhenPaused(float seconds, bool disableLocalbuff = false)
	{
		if (seconds <= 0)
			return 0;

		if (disableLocalbuff)
		{
			for (int i = 0; i < RacingCars.Count; i++)
			{
				RacingCars[i].DisableLocalBuffs();
			}
		}

		List<GlobalBuffComponent> validBuff = new List<GlobalBuffComponent>();
		for (int i = 0; i < _buffComponents.Count; i++)
		{
			GlobalBuffComponent buff = _buffComponents[i];
			// Only buffs with life left are switched on for the simulation.
			if (buff.GetSurvive() > 0.0f)
			{
				buff.SimulateOnBuff();
				validBuff.Add(buff);
			}
		}

		float totalMoney = 0;
        validBuff.Sort((a, b) => {

            // 升序
            if (a.GetSurvive() > b.GetSurvive())
                return 1;
            else if (a.GetSurvive() == b.GetSurvive())
                return 0;

            return -1;
        });
		float timeFlag = 0;
		float buffEndTime = 0;
		float pointerTime = seconds;// 一直统计到第几秒
		for (int i = 0; i < validBuff.Count; ++i)
		{
			// A buff ending at or before the current boundary, for example a second buff with the
			// same life, adds no interval and just falls through to SimulateFinishBuff.
			if (buffEndTime == 0f || buffEndTime < validBuff[i].GetSurvive())
			{
				if (pointerTime > buffEndTime)
				{
					timeFlag = buffEndTime;
					buffEndTime = validBuff[i].GetSurvive();
					if (pointerTime > buffEndTime)
					{
						totalMoney += GenerateMoneyAllCar(buffEndTime - timeFlag);
						validBuff[i].SimulateFinishBuff(); //考虑0时间的情况
					}
					else
					{
						totalMoney += GenerateMoneyAllCar(pointerTime - timeFlag);
						break;
					}
					continue;
					
				}
				
			}
			validBuff[i].SimulateFinishBuff();
		}
		
		
		// Covers the time after the last buff has ended, earned with no global buffs.
		if (pointerTime > buffEndTime)
		{	
			totalMoney += GenerateMoneyAllCar(pointerTime - buffEndTime);
		}

		if (disableLocalbuff)
		{
			for (int i = 0; i < RacingCars.Count; i++)
			{
				RacingCars[i].EnableLocalBuffs();
			}
		}

		return totalMoney;
	}

	float GenerateMoneyAllCar(float time)
	{
		List<Car> cars = GetRacingCars();
		float total = 0;
		// Each interval is capped at 3600 s separately, so a single 5000 s stretch earns for 3600
		// s. This is not a cap on the total.
		if (time > 3600)
		{
			time = 3600;
		}
		foreach (Car car in cars)
		{

			total += car.GenerateMoneyWithBuff(time);
		}
		return total;
	}

	#region GlobalBuff

	List<GlobalBuffComponent> _globalDelTmp = new List<GlobalBuffComponent>();
	List<Car> _buffTargetList = new List<Car>();

	public void UpdateGlobalBuff(float DeltaTime)
	{
		_buffTargetList.Clear();
		_buffTargetList.AddRange(AllCars);

		// Dead buffs are collected and removed only after the loop, so the list is never changed
		// while it is indexed. m_OnBuffFinish runs after removal.
		for (int i = 0; i < _buffComponents.Count; i++)
		{
			GlobalBuffComponent buff = _buffComponents[i];

			if (buff.Enable)
			{
				buff.m_DoBuffEffect(DeltaTime);

				if (buff.Dead)
				{
					_globalDelTmp.Add(buff);
				}
			}
		}

		if (_globalDelTmp.Count > 0)
		{
			for (int i = 0; i < _globalDelTmp.Count; i++)
			{
				_buffComponents.Remove(_globalDelTmp[i]);
				_globalDelTmp[i].m_OnBuffFinish();
			}

			_globalDelTmp.Clear();
		}
	}

	#endregion

	public void Update()
	{
		for (int i = 0; i < _racingCars.Count; i++)
		{
			_racingCars[i].Update();
		}

		UpdateGlobalBuff(Time.deltaTime);
	}

	/// <summary>
	/// Rebuilds both lists from the slot array, putting every car that isn't Racing into standby.
	/// </summary>
	public void UpdateCarList()
	{
		_racingCars.Clear();
		_standByCars.Clear();

		for (int i = 0; i < AllCars.Length; i++)
		{
			if (AllCars[i] != null)
			{
				if (AllCars[i].CarState == eCarState.Racing)
				{
					_racingCars.Add(AllCars[i]);
				}
				else
				{
					_standByCars.Add(AllCars[i]);
				}
			}
		}
	}

	/// <summary>
	/// ！！！ 注意，此接口只有购买汽车车辆的时候才调用。（点击框框 在候车工厂界面里购买车辆的业务逻辑）
	/// </summary>
	/// <returns>是否还有空车位</returns>
	public bool HasPlace()
	{
		if (findPlace() > -1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 寻找可以添加车辆的空车位
	/// 从第一个车位开始寻找
	/// </summary>
	/// <returns></returns>
	public int findPlace()
	{
		// Searches from slot 0 up to the smaller of the array size and the current capacity, so
		// locked slots are never returned.
		int cap = Mathf.Min(AllCars.Length, Main.Instance.GamePlayer.MaxParkingSpaceCap);
		for (int i = 0; i < cap; i++)
		{
			if (AllCars[i] == null)
			{
				return i;
			}
		}

		return -1;
	}

	public Car GetCarByIndex(int index)
	{
		return AllCars[index];
	}

	/// <summary>
	/// 把一辆新车添加到第一个空车位
	/// 如果成功返回true,失败返回false(没有地方了)
	/// </summary>
	/// <param name="newcar"></param>
	/// <returns></returns>
	public bool AddNewCar(Car newcar)
	{
		int i = findPlace();
		if (i > -1)
		{
			return AddNewCar(newcar, i);
		}
		Debug.LogError("没有车位了,逻辑错误!请操作前检测是否有空位");
		return false;
	}

	/// <summary>
	/// 把一辆新车添加到指定的车位
	/// 如果成功返回true,失败返回false(已经有车子了)
	/// </summary>
	/// <param name="newcar"></param>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool AddNewCar(Car newcar, int index)
	{
		// Does nothing and returns false if the slot is taken. An index outside the array throws.
		if (AllCars[index] == null)
		{
			AllCars[index] = newcar;
			newcar.SlotIndex = index;
			return true;
		}
		return false;
	}


	/// <summary>
	/// 交换两辆车的位置，算法简单
	/// </summary>
	/// <param name="car1"></param>
	/// <param name="car2"></param>
	public void SwitchCar(Car car1, Car car2)
	{
		// Saves car1's slot before it is overwritten, then swaps both the array entries and both
		// SlotIndex values. Both cars must already be in the array.
		int old = car1.SlotIndex;
		AllCars[car2.SlotIndex] = car1;
		car1.SlotIndex = car2.SlotIndex;

		AllCars[old] = car2;
		car2.SlotIndex = old;
	}

	/// <summary>
	/// 删除一辆车
	/// </summary>
	/// <param name="car"></param>
	public void RemoveCar(Car car)
	{
		// Finds the car by reference and clears only its array entry. SlotIndex and the cached
		// lists stay unchanged until UpdateCarList runs.
		int i = findPlaceByCar(car);
		if (i > -1)
		{
			AllCars[i] = null;
		}
	}

	/// <summary>
	/// 删除指定车位上的车
	/// </summary>
	/// <param name="index"></param>
	public void RemoveCarByIndex(int index)
	{
		// Indexes outside the array are ignored.
		if (index >= 0 && index < AllCars.Length)
		{
			AllCars[index] = null;
		}
	}

	private int findPlaceByCar(Car car)
	{
		for (int i = 0; i < AllCars.Length; i++)
		{
			if (AllCars[i] == car)
			{
				return i;
			}
		}
		return -1;
	}

	#region static method
	public static Car CreateCar(int level)
	{
		return new Car(GetDataByLevel(level));
	}
	/// <summary>
	/// 按等级获取车辆配置
	/// </summary>
	/// <returns></returns>
	public static CarLevelInfoItem GetDataByLevel(int level)
	{
		CarLevelInfo info = Main.Instance.ConfigMgr.GetConfig<CarLevelInfo>();

		return info.GetCarDataByLevel(level);
	}
	#endregion
}
