/*
 * Holds one car's runtime state on top of its fixed level config: speed, state, lap distance, coin
 * bag and buffs. While the state is Racing, Update advances the distance by speed times frame time
 * and fills MoneyBag. Each time the distance reaches the lap length, the bag is paid to the player
 * and the distance wraps. Local buffs are ticked from Update and change CarSpeed through the car
 * passed to them, while global buffs leave tags that let them check whether they already applied.
 * GetCarSaveData and RecoverCarFromSaveData turn the slot, state, distance and buffs into
 * CarSaveData and back.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Car {
    /// <summary>
    /// i个车位数据
    /// </summary>
	public int SlotIndex;

    /// <summary>
    /// 固定数据
    /// </summary>
	private readonly CarLevelInfoItem ConfigData;
    
    /// <summary>
    /// buff 要乘以一个值
    /// </summary>
	private float _carSpeed;
	
    /// <summary>
    /// 车状态 
    /// </summary>
	private eCarState _carState;
	

    /// <summary>
    /// 该车在跑的距离
    /// </summary>
	public float _currentDistance = 0.0f;

	public float MoneyRatio = 1;

    #region global buff

    /// <summary>
    /// List.Contains compares with Equals, so a string tag matches any equal string. Duplicates are
    /// allowed, and Remove drops only the first one.
    /// </summary>
    private readonly List<object> m_GlobalBuffTags = new List<object>();
    #endregion

    #region local buff
    private List<BuffComponent> _localBuffs = new List<BuffComponent>();

    private readonly List<BuffComponent> _localDelTmp = new List<BuffComponent>();


    #endregion


    public Car(CarLevelInfoItem config) {
		ConfigData = config;
		_carSpeed = ConfigData.baseSpeed;
    }

    public string Name {
		get { return ConfigData.name; }
	}

    public int ExpForCompound
    {
        get { return ConfigData.expForCompound; }
    }

    public int Level {
		get { return ConfigData.level; }
	}

	public uint Price {
		get { return ConfigData.price; }
	}

    public string ParkingCarImg
    {
        get { return ConfigData.parkingCarImg; }
    }

    public string RacingCarImg
    {
        get { return ConfigData.racingCarImg; }
    }

    public Color TailColor
    {
        get { return Color.white; }                                                                                                                                  
    }

	public float MoneyBag { get; private set; } // 金币袋

    public CarLevelInfoItemType InfoType
    {
        get { return ConfigData.type; }
    }

    /// <summary>
    /// 车速
    /// </summary>
    /// <value>The car speed.</value>
    public float CarSpeed {
		get { return _carSpeed; }

		set
		{
            _carSpeed = value;
		}
	}

	public eCarState CarState {
		get { return _carState; }
		set {
			// Only a real change runs the switch; entering Racing always restarts the car at
			// distance 500.
			if (_carState != value) {
				_carState = value;
				switch (_carState) {
					case eCarState.Standby:
						break;
					case eCarState.Racing:
						_currentDistance = 500f;
						break;
					case eCarState.Package:
						break;
					case eCarState.ShopPak:
						break;
					default:
						break;
				}
			}
		}
	}

    public void AddGlobalBuffTag(object obj)
    {
        m_GlobalBuffTags.Add(obj);
    }

    public void RemoveGlobalBuffTag(object obj)
    {
        m_GlobalBuffTags.Remove(obj);
    }

    public bool VerifyGlobalBuffTag(object obj)
    {
        return m_GlobalBuffTags.Contains(obj);
    }

    /// <summary>
    /// 车自己更新.
    /// </summary>
    public void Update() {
		if (CarState == eCarState.Racing) {
			// Example: a speed of 200 over a 0.5 s frame adds 100 distance; with lapReward 10 and
			// baseSpeed 100 the bag gains 10*200/100*0.5 = 10.
			_currentDistance += _carSpeed * Time.deltaTime;
			MoneyBag += GenerateMoneyWithBuff(Time.deltaTime);
			
            // 一圈后倒回，得到跑完一圈的金币
            if (_currentDistance >= CourtManager.LapLength) {
                // The cast drops the fraction and the bag is then zeroed, so 12.7 pays 12. The
                // modulo keeps the overshoot: 1050 with a lap of 1000 leaves 50.
                uint money = (uint)MoneyBag;
                Main.Instance.GamePlayer.Money += money;
				Main.Instance.GamingUIView.EndPoint.OnActive(money);
				MoneyBag = 0;
				_currentDistance %= CourtManager.LapLength;
            }
        }

        UpdateLocalBuffs(Time.deltaTime);
	}

    /// <summary>
    /// Ticks each enabled buff with this car; disabled buffs are skipped and never expire here.
    /// Dead buffs are collected and removed after the loop so the list is not changed while it is
    /// walked, and each gets m_OnBuffFinish once it is out of the list.
    /// </summary>
    private void UpdateLocalBuffs(float deltaTime)
    {
        for (int i = 0; i < _localBuffs.Count; i++)
        {
            BuffComponent buff = _localBuffs[i];
            if (buff.Enable)
            {
                buff.m_DoBuffEffect(deltaTime, this);
                if (buff.Dead)
                {
                    _localDelTmp.Add(buff);
                }
            }
        }

        if (_localDelTmp.Count > 0)
        {
            for (int i = 0; i < _localDelTmp.Count; i++)
            {
                _localBuffs.Remove(_localDelTmp[i]);
                _localDelTmp[i].m_OnBuffFinish();
            }
            _localDelTmp.Clear();
        }
    }

    public void DisableLocalBuffs()
    {
        for (int i = 0; i < _localBuffs.Count; i++)
        {
            BuffComponent buff = _localBuffs[i];
            buff.DisableBuff();
        }
    }

    public void EnableLocalBuffs()
    {
        for (int i = 0; i < _localBuffs.Count; i++)
        {
            BuffComponent buff = _localBuffs[i];
            buff.EnableBuff();
        }
    }

    public BuffComponent GetLocalBuff(string BuffName)
    {
        if (_localBuffs.Count > 0)
        {
            return _localBuffs.Find(b => (b.Name == BuffName));
        }
        return null;
    }

    public void AddLocalBuff(BuffComponent buffComponent)
    {
        _localBuffs.Add(buffComponent);
        buffComponent.m_OnBuffStart();
    }

    public void RemoveLocalBuff(BuffComponent buffComponent)
    {
        _localBuffs.Remove(buffComponent);
        // m_OnBuffRemoved runs only for a buff cut short: still enabled, time left above zero and
        // not dead.
        if (buffComponent.Enable && ((buffComponent.Survive > 0f) && !buffComponent.Dead))
        {
            buffComponent.m_OnBuffRemoved();
        }
    }

	public void StartRacing() {
		MoneyBag = 0;
		CarState = eCarState.Racing;
		Main.Instance.GamePlayer.OnCarBeginRace.Invoke(this);
	}

	public float GenerateMoney(float seconds) {
        if(seconds<=0)
            return 0;
		return ConfigData.lapReward * seconds * MoneyRatio ;
	}
	
	//带速度buff的
	public float GenerateMoneyWithBuff(float seconds)
	{
        if (seconds <= 0)
            return 0;
        // Income scales with CarSpeed over base speed: lapReward 10, base 100, speed 200 and ratio
        // 1 over 2 s give 40. GenerateMoney ignores speed.
        return ConfigData.lapReward * CarSpeed / ConfigData.baseSpeed * seconds * MoneyRatio;
	}

    public long GetCurMoneyPerSec()
    {
        return (long)(ConfigData.lapReward * CarSpeed / ConfigData.baseSpeed * MoneyRatio);
    }

    #region Archive
    public void RecoverCarFromSaveData(CarSaveData data)
    {
        SlotIndex = data.slotIndex;
        // Writing the field skips the CarState setter, so a racing car keeps its saved distance
        // instead of 500. CarSpeed and the config are left unchanged.
        _carState = data.carState;
        _currentDistance = data.currentDistance;

        _localBuffs.Clear();
        for (int i = 0; i < data.buffs.Length; i++)
        {
            // Each buff is rebuilt from its type name through a parameterless constructor; an
            // unknown name makes Type.GetType return null and CreateInstance throw. Restored buffs
            // get no m_OnBuffStart.
            BuffComponent buff = (BuffComponent)Activator.CreateInstance(Type.GetType(data.buffs[i].typeName));
            buff.RecoverFromSaveData(data.buffs[i]);
            _localBuffs.Add(buff);
        }
    }

    public BuffSaveData[] GetBuffSaveData()
    {
        BuffSaveData[] buffSaveDatas = new BuffSaveData[_localBuffs.Count];
        for (int i = 0; i < _localBuffs.Count; i++)
        {
            buffSaveDatas[i] = _localBuffs[i].GetSaveData();
        }
        return buffSaveDatas;
    }

    public CarSaveData GetCarSaveData()
    {
        return new CarSaveData()
        {
            level = Level,
            slotIndex = SlotIndex,
            carState = CarState,
            currentDistance = _currentDistance,
            buffs = GetBuffSaveData()
        };
    }
    #endregion
}

[Serializable]
public class CarSaveData
{
    public int level = 1;
    public int slotIndex = -1;

    public eCarState carState;
    public float currentDistance;
    public BuffSaveData[] buffs = new BuffSaveData[0];
}
