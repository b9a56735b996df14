/*
 * Holds the game's single player profile in Unity: music, sound and language settings, money,
 * experience and level, the highest car level reached, and the car actions that change them, each
 * action raising an Action event so listeners can react. CreateInstance makes the component and
 * calls init, which reads player.json from persistentDataPath into TotalSaveData, picks the
 * PlayerSaveData for the stored scene id, copies it into working fields and creates CarMgr and
 * CourtMgr. Cars are only placed after RecoverCars is called. SavePlayerData copies the working
 * fields back and rewrites the file. Pause and offline earnings are measured against lastQuitTime
 * in Unix seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Seconds of pause or offline time that must pass before earnings are shown;
    /// GetEarningShowLimitTime returns it.
    /// </summary>
    private const float PAUSETIME = 60f;
    /// <summary>
    /// Set once by CreateInstance; Instance returns it, and HasInstance tests it before it exists.
    /// </summary>
    private static Player _instance;


    /// <summary>
    /// Events are public fields invoked directly; the setters below raise them only when a value
    /// really changes, and most calls check for null first.
    /// </summary>
    public Action OnLanguageTagChanged;
    public Action<bool> OnSettingMusicChanged;
    public Action<bool> OnSettingSoundChanged;
    public Action<Car> OnBuyNewCar;
    public Action<Car> OnCarPutToTrack;
    public Action<Car> OnCarBeginRace;
    public Action<Car> OnCarRaceEnd;
    public Action OnCarSpeedChange;
    public Action<Car> OnCarSell;
    public Action<Car, Car, Car> OnCompositeNewCar;
    public Action<long> OnMoneyChange;
    public Action<int> OnExperienceChange;
    public Action<LevelUpData> OnPlayerLevelUp;
    public Action<Car, Car> OnSwitchCar;
    public Action<Car, int> OnMoveCar;
    public Action<int, uint> OnDestroyCar;
    public Action<int> OnMaxCarLevelUp;
    /// <summary>
    /// Reused on each level-up; reset to default before being filled, so values from an earlier
    /// level-up never leak through.
    /// </summary>
    private LevelUpData levelUpData;



    public CarManager CarMgr;
    public CourtManager CourtMgr;
    /// <summary>
    /// Assigned in init to the save data's own carBuyCount array, so increments here go straight
    /// into the data SavePlayerData writes.
    /// </summary>
    [SerializeField]
    public int[] CarBuyCount;

    /// <summary>
    /// Describes one level-up event: LevelNum is the number of levels gained in one step,
    /// ParkingSpace and DriveCarNum are increases over the old level, and Money is the new level's
    /// upgrade award.
    /// </summary>
    public struct LevelUpData
    {
        public int LevelNum;
        public int ParkingSpace;
        public int DriveCarNum;
        public int Money;

    }
    /// <summary>
    /// Unity's JsonUtility stores enums as their integer value, so reordering or inserting members
    /// changes which language a saved file loads as.
    /// </summary>
    [Serializable]
    public enum LanguageTagEnum
    { EN, ZH, ESP, FRA, GER, JPN, KOR, POR, RUS, TW, ID, ITA, MAS, THA, VIE };

    /// <summary>
    /// Root object of player.json; it keeps the global settings plus one PlayerSaveData per scene
    /// id, which indexes PlayerSaveDatas.
    /// </summary>
    [Serializable]
    private class TotalSaveData
    {
        public LanguageTagEnum languageTag;
        public int currentSceneId;
        public PlayerSaveData[] PlayerSaveDatas;
        /// <summary>
        /// Field initialisers give a new save both music and sound switched on.
        /// </summary>
        public bool isMusicOn = true;
        public bool isSoundOn = true;
        public TotalSaveData()
        {
        }

        /// <summary>
        /// Grows the array by one, copying every entry and appending the new one; a null array
        /// becomes a one-element array.
        /// </summary>
        public void AddPlayerSaveData(PlayerSaveData playerSaveData)
        {
            if (PlayerSaveDatas == null)
            {
                PlayerSaveDatas = new PlayerSaveData[1];
                PlayerSaveDatas[0] = playerSaveData;
            }
            else
            {
                PlayerSaveData[] newPlayerSaveDatas = new PlayerSaveData[PlayerSaveDatas.Length + 1];
                for (int i = 0; i < PlayerSaveDatas.Length; i++)
                    newPlayerSaveDatas[i] = PlayerSaveDatas[i];
                newPlayerSaveDatas[PlayerSaveDatas.Length] = playerSaveData;
                PlayerSaveDatas = newPlayerSaveDatas;
            }
        }

        /// <summary>
        /// Builds an array one shorter and copies every entry whose reference differs from the
        /// given one, in the same order.
        /// </summary>
        public void RemovePlayerSaveData(PlayerSaveData playerSaveData)
        {
            if (PlayerSaveDatas != null && PlayerSaveDatas.Length > 0)
            {
                PlayerSaveData[] newPlayerSaveDatas = new PlayerSaveData[PlayerSaveDatas.Length - 1];
                int j = 0;
                for (int i = 0; i < PlayerSaveDatas.Length; i++)
                {
                    if (PlayerSaveDatas[i] != playerSaveData)
                    {
                        newPlayerSaveDatas[j] = PlayerSaveDatas[i];
                        j++;
                    }
                }
                PlayerSaveDatas = newPlayerSaveDatas;
            }
        }

        /// <summary>
        /// An index outside the array, or an empty or null array, leaves the data unchanged;
        /// otherwise the array is rebuilt without that slot.
        /// </summary>
        public void RemovePlayerSaveDataAtIndex(int index)
        {
            if (PlayerSaveDatas != null && PlayerSaveDatas.Length > 0 && index >= 0 && index < PlayerSaveDatas.Length)
            {
                PlayerSaveData[] newPlayerSaveDatas = new PlayerSaveData[PlayerSaveDatas.Length - 1];
                int j = 0;
                for (int i = 0; i < PlayerSaveDatas.Length; i++)
                {
                    if (i != index)
                    {
                        newPlayerSaveDatas[j] = PlayerSaveDatas[i];
                        j++;
                    }
                }
                PlayerSaveDatas = newPlayerSaveDatas;
            }
        }
    }
    /// <summary>
    /// Per-scene progress. These initialisers are the starting state of a new player: 1000 money,
    /// guide step 1, car level 1 and no cars or buffs.
    /// </summary>
    [Serializable]
    private class PlayerSaveData
    {
        public long lastQuitTime;
        public int experience;
        public int newGuideStep = 1;
        public long money = 1000;
        public int maxCarLevel = 1;
        public CarSaveData[] cars = new CarSaveData[0];
        /// <summary>
        /// One buy counter per car level, indexed by level minus one, as GetNewCarFromShop does.
        /// </summary>
        public int[] carBuyCount = new int[30];
        public BuffSaveData[] globalBuffs = new BuffSaveData[0];

        public PlayerSaveData()
        {
        }
    }

    private bool m_isMusicOn;
    private bool m_isSoundOn;
    private int m_sceneId;
    public static Player Instance
    {
        get
        {
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }

    }

    /// <summary>
    /// Later calls return the existing instance and ignore target, so init runs only once per
    /// instance.
    /// </summary>
    public static Player CreateInstance(GameObject target)
    {
        if (!_instance)
        {
            if (!target)
            {
                target = new GameObject("Player");
            }
            // Reuses a Player already on the target, adding one only when none exists, so the
            // object never gets two components.
            _instance = target.GetComponent<Player>();
            if (!_instance)
            {
                _instance = target.AddComponent<Player>();
            }
            // init must run before any property that reads levelInfos or _currentSaveData.
            _instance.init();
        }
        return _instance;
    }
    /// <summary>
    /// 新手引导步骤，null|-1表示不需要新手引导
    /// </summary>
    public int NewGuideStep
    {
        get
        {
            return _currentSaveData.newGuideStep;
        }
    }

    public int MaxParkingSpaceCap
    {
        get
        {
            // All three caps read the level table row for the current level, so they change as
            // soon as updateLevel raises _playerLevel.
            return levelInfos.GetPlayerInfoByLevel(_playerLevel).parkingCarNum;
        }
    }

    public int MaxRacingCap
    {
        get
        {
            return levelInfos.GetPlayerInfoByLevel(_playerLevel).driveCarNum;
        }
    }

    public float MaxDriveBuff
    {
        get
        {
            return levelInfos.GetPlayerInfoByLevel(_playerLevel).maxDriveBuff;
        }
    }

    private int m_lastCarLevel = -1;
    public int LastCarLevel
    {
        get
        {
            // -1 means not yet read; the value is the level of the last entry in the car level
            // table, cached on first use.
            if (m_lastCarLevel == -1)
            {
                CarLevelInfoItem[] curInfos = Main.Instance.ConfigMgr.GetConfig<CarLevelInfo>().curCarLevelInfos;
                m_lastCarLevel = curInfos[curInfos.Length - 1].level;
            }
            return m_lastCarLevel;
        }
    }

    private LanguageTagEnum m_languageTag = LanguageTagEnum.ZH;

    public LanguageTagEnum LanguageTag
    {
        get { return m_languageTag; }
        set
        {
            // Assigning the current value does nothing, so no event is raised; the music and sound
            // setters follow the same rule.
            if (m_languageTag != value)
            {
                m_languageTag = value;
                if (OnLanguageTagChanged != null)
                {
                    OnLanguageTagChanged();
                }
            }
        }
    }

    public bool IsMusicOn
    {
        get { return m_isMusicOn; }
        set
        {
            if (m_isMusicOn != value)
            {
                m_isMusicOn = value;
                if (OnSettingMusicChanged != null)
                {
                    OnSettingMusicChanged(m_isMusicOn);
                }
            }
        }
    }

    public bool IsSoundOn
    {
        get { return m_isSoundOn; }
        set
        {
            if (m_isSoundOn != value)
            {
                m_isSoundOn = value;
                if (OnSettingSoundChanged != null)
                {
                    OnSettingSoundChanged(m_isSoundOn);
                }
            }
        }
    }

    public int SceneId
    {
        get { return m_sceneId; }
    }

    private PlayerLevelInfo levelInfos;
    private int _playerLevel = 1;
    public int PlayerLevel
    {
        get
        {
            return _playerLevel;
        }
    }


    public List<Car> GetRacingCars()
    {
        return CarMgr.RacingCars;
    }
    public List<Car> GetStandByCars()
    {
        return CarMgr.StandByCars;
    }

    /// <summary>
    /// 获取角色信息
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public PlayerLevelInfoItem GetLevelInfo(int level)
    {
        return levelInfos.GetPlayerInfoByLevel(level);
    }

    private int _experience;
    /// <summary>
    /// 用户经验
    /// </summary>
    public int Experience
    {
        get
        {
            return _experience;
        }
        set
        {
            // The event receives the change, not the new total, so adding 50 experience passes 50
            // whatever the total is.
            if (_experience != value)
            {
                int deltaValue = value - _experience;
                _experience = value;
                // At the top level the table has no next row, so the level check is skipped.
                if (_playerLevel < levelInfos.GetMaxLevel())
                {
                    updateLevel();
                }
                if (OnExperienceChange != null)
                {
                    OnExperienceChange(deltaValue);
                }
            }
        }
    }
    /// <summary>
    /// x is the experience needed for the current level and y the amount for the next one; at the
    /// top level both hold the current level's value.
    /// </summary>
    public Vector2 _currentExpRange = Vector2.zero;
    /// <summary>
    /// 用来显示下一个等级多少经验，显示的进度条的分母
    /// </summary>
    public Vector2 ExperienceRange
    {
        get
        {
            // Zero means not yet filled; updateLevel fills it again whenever the level rises.
            if (_currentExpRange == Vector2.zero)
            {
                _currentExpRange.x = levelInfos.GetPlayerInfoByLevel(_playerLevel).expForLevel;
                _currentExpRange.y = _playerLevel < levelInfos.GetMaxLevel() ? levelInfos.GetPlayerInfoByLevel(_playerLevel + 1).expForLevel : levelInfos.GetPlayerInfoByLevel(_playerLevel).expForLevel;
            }
            return _currentExpRange;
        }
    }

    /// <summary>
    /// Scans levels 1 to max and keeps the highest one whose threshold is met; with thresholds 0,
    /// 100 and 250, experience 180 yields level 2, and anything below the first threshold yields 1.
    /// </summary>
    private int _calculateLevelFromExperience()
    {
        int ret = 1;
        for (int i = 0; i < levelInfos.GetMaxLevel(); i++)
        {
            PlayerLevelInfoItem info = levelInfos.GetPlayerInfoByLevel(i + 1);
            if (_experience >= info.expForLevel)
            {
                ret = i + 1;
            }
        }
        return ret;

    }

    private void updateLevel()
    {
        // Below the next level's threshold nothing can change, so the full scan is skipped. If
        // ExperienceRange was never read, y is still 0 and the scan always runs.
        if (_experience < _currentExpRange.y)
        {
            return;
        }
        int newPlayerLevel = _calculateLevelFromExperience();
        if (newPlayerLevel > _playerLevel)
        {
            int upLevel = newPlayerLevel - _playerLevel;
            _playerLevel = newPlayerLevel;
            _currentExpRange.x = levelInfos.GetPlayerInfoByLevel(_playerLevel).expForLevel;
            _currentExpRange.y = _playerLevel < levelInfos.GetMaxLevel() ? levelInfos.GetPlayerInfoByLevel(_playerLevel + 1).expForLevel : levelInfos.GetPlayerInfoByLevel(_playerLevel).expForLevel;
            //new player levelup data
            levelUpData = default(LevelUpData);
            // This counts levels gained, not the new level; jumping from 3 to 5 gives 2.
            levelUpData.LevelNum = upLevel;
            PlayerLevelInfoItem oldInfo = levelInfos.GetPlayerInfoByLevel(_playerLevel - upLevel);
            PlayerLevelInfoItem newInfo = levelInfos.GetPlayerInfoByLevel(_playerLevel);
            levelUpData.ParkingSpace = newInfo.parkingCarNum - oldInfo.parkingCarNum;
            levelUpData.DriveCarNum = newInfo.driveCarNum - oldInfo.driveCarNum;
            // Only the final level's award is paid, even when several levels are gained at once.
            levelUpData.Money = newInfo.upgradeAwardMoney;
            if (levelUpData.Money > 0)
            {
                Money += levelUpData.Money;
            }
            // Raised after the money change, so listeners see the awarded money already added.
            OnPlayerLevelUp(levelUpData);
        }
    }

    /// <summary>
    /// The 1000 here is overwritten by init with the saved amount.
    /// </summary>
    private long _playerMoney = 1000;

    public long Money
    {
        get
        {
            return _playerMoney;
        }
        set
        {
            // The event receives the signed change, so spending 300 passes -300.
            if (_playerMoney != value)
            {
                long deltaValue = value - _playerMoney;
                _playerMoney = value;
                if (OnMoneyChange != null)
                {
                    OnMoneyChange(deltaValue);
                }
            }
        }
    }

    /// <summary>
    /// 获得限时奖励时（水母）的奖励
    /// </summary>
    /// <returns></returns>
    public long GetJellyFishAward()
    {
        // The award grows with the square of the highest car level: level 5 gives 5 * 5 * 100 =
        // 2500.
        long award = MaxCarLevel * MaxCarLevel * 100;
        Money += award;
        return award;
    }

    /// <summary>
    /// Forwards Unity's per-frame tick to CarMgr, which init creates.
    /// </summary>
    void Update()
    {
        if (CarMgr != null)
        {
            CarMgr.Update();
        }
    }

    public float airDropMoveMaxTime = 4.0f;
    public float airDropMoveMinTime = 2.0f;
    public float airDropDurationTime = 0.2f;

    public int probabilityDenominator = 2;

    private int _MaxCarLevel = 1;
    public int MaxCarLevel
    {
        get { return _MaxCarLevel; }
    }

    /// <summary>
    /// Both cars leave the manager before the result is placed, so the new car can take tarCar's
    /// slot, saved beforehand as newIndex.
    /// </summary>
    public Car CompositeCar(Car srcCar, Car tarCar)
    {
        int newIndex = tarCar.SlotIndex;
        CarMgr.RemoveCar(srcCar);
        CarMgr.RemoveCar(tarCar);
        Car branchCar = null;
        int newLevel = 0;
        // A Universal car is a wildcard: the other car's level sets the base and the new level is
        // random. Two Normal cars always yield srcCar's level plus one.
        if (srcCar.InfoType == CarLevelInfoItemType.Universal)//如果srcCar是builtin
        {
            branchCar = tarCar;
            newLevel = randomNewLevel(branchCar.Level, true);
        }
        else if (tarCar.InfoType == CarLevelInfoItemType.Universal)//如果tarCar是builtin
        {
            branchCar = srcCar;
            newLevel = randomNewLevel(branchCar.Level, true);
        }
        else
        {
            branchCar = srcCar;
            newLevel = randomNewLevel(branchCar.Level, false);
        }
        // The car passed to AddNewCar is a fresh car at the rolled level. The old cars are still
        // passed to OnCompositeNewCar for display.
        Car car = CarManager.CreateCar(newLevel);
        AddNewCar(car, newIndex);
        if (OnCompositeNewCar != null)
        {
            OnCompositeNewCar(srcCar, tarCar, car);
        }
        // Experience comes from srcCar even when tarCar sets the level.
        Experience += srcCar.ExpForCompound;//增加经验
        IsComposite = true;
        return car;
    }

    /// <summary>
    /// For Universal merges max = 8 - oldlevel / 5 with integer division, and the range is oldlevel
    /// - |6 - max| to oldlevel + max. Level 3 gives max 8 and the range 1 to 11; level 10 gives max
    /// 6 and 10 to 16.
    /// </summary>
    private int randomNewLevel(int oldlevel, bool Universal)//合成规则
    {
        if (Universal)
        {
            int max = 8 - oldlevel / 5;
            int newmax = oldlevel + max;
            int newmin = oldlevel - Mathf.Abs(6 - max);
            // Unity's integer Random.Range excludes the upper bound, so level 10 rolls 10 to 15.
            int newLevel = UnityEngine.Random.Range(newmin, newmax);
            // The clamps run in order: no more than one above the best car so far, no less than 1,
            // then no more than the last table level, which wins over the rest.
            newLevel = Mathf.Min(newLevel, MaxCarLevel + 1);
            newLevel = Mathf.Max(newLevel, 1);
            newLevel = Mathf.Min(newLevel, LastCarLevel);
            return newLevel;
        }
        else
        {
            return oldlevel + 1;
        }
    }
    /// <summary>
    /// CompositeCar and PutCarToTrack set these to true; nothing here clears them.
    /// </summary>
    public bool IsComposite, IsPutCar;

    /// <summary>
    /// 最近退出游戏的时间戳
    /// </summary>
    public long LastQuitTime
    {
        get
        {
            return _currentSaveData.lastQuitTime;
        }
    }

    /// <summary>
    /// 获取赛车场赛车总数
    /// </summary>
    public int RacingCarNum
    {
        get
        {
            // Each count first refreshes CarMgr's lists, so it reflects state changes made since
            // the last refresh.
            CarMgr.UpdateCarList();
            return CarMgr.RacingCars.Count;
        }
    }

    /// <summary>
    /// 获取停车位上赛车场总数
    /// </summary>
    public int StandByCarNum
    {
        get
        {
            CarMgr.UpdateCarList();
            return CarMgr.StandByCars.Count;
        }
    }

    /// <summary>
    /// 获取赛车场和停车位上赛车总数
    /// </summary>
    public int allCarNum
    {
        get
        {
            CarMgr.UpdateCarList();
            return CarMgr.RacingCars.Count + CarMgr.StandByCars.Count;
        }
    }


    /// <summary>
    /// Returns true without checking what CarMgr.SwitchCar did.
    /// </summary>
    public bool SwitchCar(Car car1, Car car2)
    {
        CarMgr.SwitchCar(car1, car2);
        if (OnSwitchCar != null)
        {
            OnSwitchCar(car1, car2);
        }
        return true;
    }

    /// <summary>
    /// The car is removed and then added again at newIndex through AddNewCar, so the highest car
    /// level check runs as well.
    /// </summary>
    public bool MoveCar(Car car, int newIndex)
    {
        CarMgr.RemoveCar(car);
        AddNewCar(car, newIndex);
        if (OnMoveCar != null)
        {
            OnMoveCar(car, newIndex);
        }
        return true;
    }

    public bool DestroyCar(Car car)
    {
        // The slot index is read before removal, so the event gets the car's former slot.
        int index = car.SlotIndex;
        Money += car.Price;
        CarMgr.RemoveCar(car);
        if (OnDestroyCar != null)
        {
            OnDestroyCar(index, car.Price);
        }
        return true;
    }

    /// <summary>
    /// Raises OnMaxCarLevelUp only on a new record, so merging into a level already reached stays
    /// silent.
    /// </summary>
    private void maxCarLevelCheck(int level)
    {
        if (level > MaxCarLevel)
        {
            _MaxCarLevel = level;
            if (OnMaxCarLevelUp != null)
            {
                OnMaxCarLevelUp(level);
            }
        }
    }

    /// <summary>
    /// 将car加入到playerdata的存储里面，当罐头赛车出问题的时候无法加入，需要返回false(gift in)
    /// </summary>
    /// <returns><c>true</c>, if to store was added, <c>false</c> otherwise.</returns>
    /// <param name="car">Car.</param>
    private bool AddNewCar(Car car)
    {
        // When CarMgr refuses the car, for example when there is no room, false is returned and
        // the highest level is left unchanged.
        if (CarMgr.AddNewCar(car))
        {
            maxCarLevelCheck(car.Level);
            return true;
        }
        return false;
    }
    private bool AddNewCar(Car car, int index)
    {
        if (CarMgr.AddNewCar(car, index))
        {
            maxCarLevelCheck(car.Level);
            return true;
        }
        return false;
    }

    public void GetNewCarFromShop(Car car, long price)
    {
        // Money is taken and the event raised only after the car is placed; a refused car costs
        // nothing.
        if (AddNewCar(car))
        {
            Money -= price;
            OnBuyNewCar(car);
            // Level 1 counts in index 0; the saved array holds 30 counters.
            CarBuyCount[car.Level - 1]++;
        }
    }
    /// <summary>
    /// id is used as the target slot index, and a failed add is not reported to the caller.
    /// </summary>
    public void GetNewCarFromGift(int id, int level)
    {
        Car car = CarManager.CreateCar(level);
        AddNewCar(car, id);
    }

    public void CarSelling(Car car, float ratio)
    {
        CarMgr.RemoveCar(car);
        // The sale price is the car's price times ratio, truncated to a whole uint: price 1000 at
        // ratio 0.35 yields 350.
        uint price = (uint)(car.Price * ratio);
        Money += price;
        if (OnCarSell != null)
        {
            OnCarSell(car);
        }
    }

    public bool PutCarToTrack(Car car)
    {
        // Only Normal cars waiting on standby may race. Any other car returns false without a
        // dialog.
        if (car.CarState == eCarState.Standby && car.InfoType == CarLevelInfoItemType.Normal)
        {
            if (RacingCarNum < MaxRacingCap)
            {
                car.StartRacing();
                CarMgr.UpdateCarList();
                if (OnCarPutToTrack != null)
                {
                    OnCarPutToTrack(car);
                }
                IsPutCar = true;
                return true;
            }
            // Shown only when the track is full; the string is a dialog key.
            DialogManger.Instance.OpenImageDialog("no-place-on-the-track");
            return false;
        }
        return false;
    }

    /// <summary>
    /// Unlike PutCarToTrack, these two set the state directly, with no capacity check.
    /// </summary>
    public void StartRacing(Car car)
    {
        car.CarState = eCarState.Racing;

        CarMgr.UpdateCarList();
        OnCarBeginRace(car);

    }

    // 把车放到停车位上
    public void PutCarToParkingSpace(Car car)
    {
        car.CarState = eCarState.Standby;
        CarMgr.UpdateCarList();
        OnCarRaceEnd(car);
    }


    private string _savePath;
    private PlayerSaveData _currentSaveData;
    private TotalSaveData _totalSaveData;


    /// <summary>
    /// A missing file or an empty one yields null, which init treats as a new player.
    /// </summary>
    private TotalSaveData LoadFromFile()
    {
        Debug.LogWarning("LoadData > ");

        if (!System.IO.File.Exists(_savePath))
        {
            return null;
        }
        using (System.IO.StreamReader iStream = new System.IO.StreamReader(_savePath))
        {
            if (iStream == null)
            {
                return null;
            }
            string json = iStream.ReadToEnd();
            if (json.Length > 0)
            {
                return JsonUtility.FromJson<TotalSaveData>(json);
            }
            return null;
        }
    }

    /// <summary>
    /// The level table must load before the level is computed from experience. Settings go into the
    /// private fields directly, so no change events fire during loading.
    /// </summary>
    public void init()
    {
        levelInfos = Main.Instance.ConfigMgr.GetConfig<PlayerLevelInfo>();

        _savePath = Application.persistentDataPath + "/player.json";
        TotalSaveData totalSaveData = LoadFromFile();
        if (totalSaveData == null)
        {
            totalSaveData = new TotalSaveData();
            totalSaveData.currentSceneId = 0;
            PlayerSaveData playerSaveData = new PlayerSaveData();
            playerSaveData.lastQuitTime = DateTimeToUnixTimestamp(DateTime.UtcNow);
            totalSaveData.AddPlayerSaveData(playerSaveData);
        }
        _totalSaveData = totalSaveData;
        m_isMusicOn = _totalSaveData.isMusicOn;
        m_isSoundOn = _totalSaveData.isSoundOn;
        m_languageTag = _totalSaveData.languageTag;
        m_sceneId = _totalSaveData.currentSceneId;
        // The stored scene id selects the profile, so it must be a valid index into
        // PlayerSaveDatas; a new save has one profile at index 0.
        _currentSaveData = totalSaveData.PlayerSaveDatas[m_sceneId];

        _experience = _currentSaveData.experience;

        _playerLevel = _calculateLevelFromExperience();
        _playerMoney = _currentSaveData.money;
        _MaxCarLevel = _currentSaveData.maxCarLevel;
        // The managers start empty; the saved cars are placed only when RecoverCars runs.
        CarMgr = new CarManager();
        CourtMgr = new CourtManager();
        CarBuyCount = _currentSaveData.carBuyCount;
    }


    /// <summary>
    /// Each saved car is rebuilt at its saved level, has its state restored and goes back into its
    /// saved slot. Global buffs are restored last, after the lists are refreshed.
    /// </summary>
    public void RecoverCars()
    {
        for (int i = 0; i < _currentSaveData.cars.Length; i++)
        {
            CarSaveData carSaveData = _currentSaveData.cars[i];
            Car car = CarManager.CreateCar(carSaveData.level);
            car.RecoverCarFromSaveData(carSaveData);
            CarMgr.AddNewCar(car, carSaveData.slotIndex);
        }
        CarMgr.UpdateCarList();
        CarMgr.RecoverGlobalBuffFromSaveData(_currentSaveData.globalBuffs);
    }

    public static long DateTimeToUnixTimestamp(DateTime dateTime)
    {
        // The epoch uses the input's Kind, and the result is rounded to the nearest whole second.
        var start = new DateTime(1970, 1, 1, 0, 0, 0, dateTime.Kind);
        return Convert.ToInt64((dateTime - start).TotalSeconds);
    }

    public void SavePlayerData()
    {
        _totalSaveData.isMusicOn = m_isMusicOn;
        _totalSaveData.isSoundOn = m_isSoundOn;
        _totalSaveData.languageTag = m_languageTag;
        _totalSaveData.currentSceneId = m_sceneId;
        // A step above 4, or no guide manager, is stored as -1, which NewGuideStep reports as no
        // guide needed.
        _currentSaveData.newGuideStep = NewPlayerGuideManager.HasInstance ? (NewPlayerGuideManager.Instance.NewPlayerStep > 4 ? -1 : NewPlayerGuideManager.Instance.NewPlayerStep) : -1;
        _currentSaveData.money = _playerMoney;
        _currentSaveData.experience = _experience;
        _currentSaveData.maxCarLevel = _MaxCarLevel;
        _currentSaveData.lastQuitTime = DateTimeToUnixTimestamp(DateTime.UtcNow);
        CarMgr.UpdateCarList();
        // The array is sized from the two refreshed lists, then filled with each non-null entry of
        // AllCars in array order.
        _currentSaveData.cars = new CarSaveData[CarMgr.StandByCars.Count + CarMgr.RacingCars.Count];
        int realIndex = 0;
        for (int i = 0; i < CarMgr.AllCars.Length; i++)
        {
            if (CarMgr.AllCars[i] != null)
            {
                _currentSaveData.cars[realIndex] = CarMgr.AllCars[i].GetCarSaveData();
                realIndex++;
            }
        }
        _currentSaveData.carBuyCount = CarBuyCount;
        _currentSaveData.globalBuffs = CarMgr.GetGlobalBuffSaveData();
        string json = JsonUtility.ToJson(_totalSaveData, true);
        Debug.LogWarning("SaveData > ");


        // The whole file is rewritten each time as indented UTF-8 JSON.
        System.IO.File.WriteAllText(_savePath, json, System.Text.Encoding.UTF8);
    }

    private string _shortJson(string json)
    {
        // Strips every carriage return, newline, tab and space, including those inside string
        // values.
        return json.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty).Replace(" ", string.Empty);
    }

    // 暂时的退出时，计算用户赚到的钱，并显示出来
    public long EarningWhenPaused(float pausedTime)
    {
        // Only a positive amount is credited, but the value returned is whatever CarMgr produced,
        // truncated toward zero.
        float moneyPaused = CarMgr.GenerateMoneyWhenPaused(pausedTime, true);
        if (moneyPaused > 0)
        {
            Money += (long)moneyPaused;
        }
        return (long)moneyPaused;
    }

    public float GetEarningShowLimitTime()
    {
        return Player.PAUSETIME;
    }

    /// <summary>
    /// 获取离线时间
    /// </summary>
    /// <returns></returns>
    public float GetOfflineTime()
    {
        // Whole seconds since the last save stamp, converted to float.
        return DateTimeToUnixTimestamp(DateTime.UtcNow) - _currentSaveData.lastQuitTime;
    }

    /// <summary>
    /// 是否需要显示离线获得
    /// </summary>
    /// <returns><c>true</c>, if offline earning was ised, <c>false</c> otherwise.</returns>
    public bool IsOfflineEarningShow()
    {
        // Shown only when more than 60 seconds have passed and at least one car is racing; the
        // racing list is read without being refreshed first.
        return GetOfflineTime() > GetEarningShowLimitTime() && CarMgr.RacingCars.Count > 0;
    }
    /// <summary>
    /// 是否需要显示暂停获得
    /// </summary>
    /// <returns><c>true</c>, if pause earning was ised, <c>false</c> otherwise.</returns>
    public bool IsPauseEarningShow(float pauseTime)
    {
        return pauseTime > GetEarningShowLimitTime() && CarMgr.RacingCars.Count > 0;
    }


    /// <summary>
    /// 刷新全局buff,用于暂停
    /// </summary>
    public void RefreshGlobalBuff(float pausedTime)
    {
        CarMgr.UpdateGlobalBuff(pausedTime);
    }
    /// <summary>
    /// 刷新全局buff,用于离线
    /// </summary>
    public void RefreshOfflineGlobalBuff()
    {
        // Elapsed time is computed separately for each call, so the two values can differ by a
        // second.
        CarMgr.StartAllOfflineBuff(DateTimeToUnixTimestamp(DateTime.UtcNow) - _currentSaveData.lastQuitTime);
        CarMgr.UpdateGlobalBuff(DateTimeToUnixTimestamp(DateTime.UtcNow) - _currentSaveData.lastQuitTime);
    }


    /// <summary>
    /// 获取离线获得，并设置
    /// </summary>
    /// <returns></returns>
    public long GetOfflineEarning()
    {
        // Uses the same generator as the pause path but with the second argument false and the
        // offline elapsed time; only a positive result is credited.
        float money = CarMgr.GenerateMoneyWhenPaused(GetOfflineTime(), false);
        if (money > 0)
        {
            Money += (long)money;
        }
        return (long)money;
    }


    /// <summary>
    /// Sums the current per-second income of every racing car in CarMgr's racing list, without
    /// refreshing it first.
    /// </summary>
    public long GetCurMoneyPerSec()
    {
        List<Car> racingCars = GetRacingCars();
        long res = 0;
        foreach (Car car in racingCars)
        {
            res += car.GetCurMoneyPerSec();
        }
        return res;
    }
}
