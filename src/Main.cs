using UnityEngine;
using System.Collections.Generic;
using System;
using Framework;
using UnityEngine.UI;
using Framework.Graphic;
using Framework.UI;
using DG.Tweening;

public class Main : MonoBehaviour
{
    static Main _instance;

    public bool HiddenConsoleOnAwake = true;
    public bool UseConsoleView = false;
    public LogType FilterLogType = LogType.Log;
    public bool NewPlayerGuide = true;
	public bool UseSDK = false;
	[SerializeField]
	private Canvas m_StaticCanvas;
	[SerializeField]
	private Canvas m_MainCanvas;
	[SerializeField]
	private Canvas m_TopCanvas;

	[SerializeField]
	private ScriptableObject[] AllDatas;

	[SerializeField]
	private GEVPathBase m_CarLoopPath;

    public CarGroupView CarGroup;

    [HideInInspector]
    public Player GamePlayer;

    public ConfigManager ConfigMgr;

    public CarShop GameCarShop;
    public Transform DragingTackLayer;
    public Transform EffectLayer;

    public static Main Instance
    {
        get
        {
            return _instance;
        }
    }

	public Canvas StaticCanvas
	{
		get
		{
			return m_StaticCanvas;
		}
	}

	public Canvas MainCanvas
	{
		get
		{
			return m_MainCanvas;
		}
	}

	public Canvas TopCanvas
	{
		get
		{
			return m_TopCanvas;
		}
	}

	public GEVPathBase CarLoopPath
	{
		get
		{
			return m_CarLoopPath;
		}
	}

    #region Combo
    [HideInInspector]
    public const float COMBOTIME = 2;
    [HideInInspector]
    public float currentComboCd;
    [HideInInspector]
    public int ComboCount;
    long lastComboPrice;
    [HideInInspector]
    public GameObject ComboEffect;
    #endregion

    #region 免费交易
    [HideInInspector]
    public const float FREEBUY_WAIT_TIME = 300;
    float currentFreeBuyTime = 0;
    public bool CanFreeBuy { get { return currentFreeBuyTime >= FREEBUY_WAIT_TIME; } }

    #endregion

    #region 加速
    [HideInInspector]
    public const float DOUBLESPEED_WAIT_TIME = 120;
    float currentDoubleSpeedTime = 0;
    bool isFirstDoubleSpeed = true;
    public bool CanUseDoubleSpeed { get { return true; } }
	#endregion

	[SerializeField]
	private GamingUIView m_GamingUIView;

	public GamingUIView GamingUIView
	{
		get{ return m_GamingUIView;}
	}

	void Awake()
    {
		//获取单例
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
			Debug.LogError("Instancing  Error .... ");

            if (Application.isPlaying)
            {
                Destroy(this);
            }
            else
            {
                DestroyImmediate(this);
            }
        }

    }
    #region Update扩展

    /// <summary>
    /// 免费添加 Update
    /// </summary>
    void FreeBuyUpdate()
    {
        if (currentFreeBuyTime < FREEBUY_WAIT_TIME)
        {
            currentFreeBuyTime += Time.deltaTime;
        }
        if (CanFreeBuy && !GamingUIView.ShopGroup.FreeBuyIcon.enabled)
        {
            GamingUIView.ShopGroup.FreeBuyIcon.enabled = true;
        }
    }
    /// <summary>
    /// 加速添加 Update
    /// </summary>
    void DoubleSpeedUpdate()
    {
        if (currentDoubleSpeedTime < DOUBLESPEED_WAIT_TIME)
        {
            currentDoubleSpeedTime += Time.deltaTime;
        }
        if (CanUseDoubleSpeed && !GamingUIView.SpeedUpBtn.activeInHierarchy)
        {
            GamingUIView.SpeedUpBtn.SetActive(true);
        }
    }

    public void ResetDoubleSpeed()
    {
        currentDoubleSpeedTime = 0;
        isFirstDoubleSpeed = false;
        if (GamingUIView.SpeedUpBtn)
        {
            GamingUIView.SpeedUpBtn.SetActive(false);
        }
    }

    public void ResetFreeBuy()
    {
        currentFreeBuyTime = 0;
        GamingUIView.ShopGroup.FreeBuyIcon.enabled=false;
    }

    void comboUpdate()
    {
        if (currentComboCd > 0)
        {
            currentComboCd -= Time.deltaTime;
            if (currentComboCd <= 0)//连击结束
            {
                long totalPrice = 0;
                if (ComboCount > 2)
                {
                    totalPrice = getComboAward(ComboCount);
                }
                lastComboPrice = 0;
                currentComboCd = 0;
                ComboCount = 0;
                if (ComboEffect)
                {
                    //改变Money显示
                    ComboEffect.transform.Find("money").GetComponent<Text>().text = "+" + MoneyUnit.MoneyToStr(totalPrice);
                    GamingUIView.PlayComboAddMoneyEffect(ComboEffect.transform.position);
                }
            }
        }
    }

    #endregion

    void Update()
    {
        FreeBuyUpdate();
        DoubleSpeedUpdate();
        comboUpdate();
    }

    private long getComboAward(int count)
    {
        long amount = (long)(lastComboPrice * count * 0.01f);
        GamePlayer.Money += amount;
        return amount;
    }

    void Start()
    {
        AudioManager.CreateInstance(null);

        if (UseConsoleView)
        {
            ConsoleView.CreateInstance(TopCanvas.transform, 32);
            ConsoleView.Instance.Hidden = HiddenConsoleOnAwake;
        }
        else
        {
            Debug.logger.filterLogType = FilterLogType;
        }

        QueueActionManager.QueueLimit = 6;

        if(DragingTackLayer == null) {
            DragingTackLayer = UIRuntimeUtility.CreateUI_base("DragingTackLayer", m_MainCanvas.transform, 0, 0, 0, 0, 0, 0, 1, 1, 0.5f, 0.5f);
            DragingTackLayer.SetAsLastSibling();
        }
        DragTackingManager.CreateInstance(DragingTackLayer);
        Transform maskUITrs = TopCanvas.transform.Find("BlackMask");
        if(maskUITrs == null) {
            maskUITrs = new GameObject("BlackMask").transform;
            maskUITrs.SetParent(TopCanvas.transform, false);
            maskUITrs.SetAsFirstSibling();
        }
        MaskUIManager mgr = maskUITrs.GetComponent<MaskUIManager>();
        if (!mgr) {
            MaskUIManager.CreateInstance(maskUITrs.gameObject);
        }

        ConfigMgr = new ConfigManager();
        ConfigMgr.init(AllDatas);

        GameCarShop = new CarShop();
        GameCarShop.init();

        SpritesCacheManager.CreateInstance();

        DelayActionManager.CreateInstance(gameObject);

		//不在unity editor中运行 使用SDK
		if (UseSDK && !Application.isEditor)
		{
			SDKManager.SDKPlatformEnum platform = SDKManager.SDKPlatformEnum.Android;
		    #if UNITY_ANDROID
			platform = SDKManager.SDKPlatformEnum.Android;
			#elif UNITY_IOS
			platform = SDKManager.SDKPlatformEnum.IOS;
			#endif
			SDKManager.CreateInstance(null, platform);
            DelayActionManager.Instance.AddDelayAction(new DelayBySeconds(5, () => {
                SDKManager.Instance.RequestAd(SDKManager.AdPlaceEnum.Bottom, () => {
                    Debug.Log("底部广告加载成功 !");
                }, null);
            }));
		}

        GamePlayer = Player.CreateInstance(gameObject);
        GamePlayer.RecoverCars();

        GamePlayer.OnSettingMusicChanged += (bool isOn) =>
        {
            AudioManager.Instance.MuteBGM = !isOn;
        };

        GamePlayer.OnSettingSoundChanged += (bool isOn) =>
        {
            AudioManager.Instance.MuteAC = !isOn;
        };

        GamePlayer.OnBuyNewCar += (car) =>
        {
            AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
            GamingUIView.CarGrid.datas[car.SlotIndex].RefreshStateByCarState();
        };

        GamePlayer.OnMoveCar += (car,newIndex)=>
        {
        };

        GamePlayer.OnDestroyCar += (int level, uint price) =>
        {
            PlayDestroyEffect ();

            DelayActionManager.Instance.AddDelayAction (new DelayBySeconds (1f, () => {
                AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
                Instance.PlayEffect(EndPointView.ePrefabLoadPath, (prefab) => {
                    if (prefab)
                    {
                        prefab.transform.SetParent(Instance.EffectLayer, false);
                        prefab.name = "MakeMoneyEffect";
                        Text text = prefab.transform.Find("Text").GetComponent<Text>();
                        text.text = MoneyUnit.MoneyToStr(price);
                        prefab.transform.position = GamingUIView.TrashButtonEffectPoint.position;
                    }
                });
            }));
        };

        GamePlayer.OnCompositeNewCar += (car1, car2, newcar) =>
        {
            currentComboCd = COMBOTIME;
            ComboCount ++;
            lastComboPrice += GameCarShop.GetShopInfoByLevel(newcar.Level).Price;
        };

        GamePlayer.OnCarBeginRace += (car) => {
            GamingUIView.RefreshDataStartArrowUI();
            GamingUIView.RefreshMoneyBar(GamePlayer.GetCurMoneyPerSec());
        };

        GamePlayer.OnCarRaceEnd += (car) => {
            GamingUIView.RefreshDataStartArrowUI();
            GamingUIView.RefreshMoneyBar(GamePlayer.GetCurMoneyPerSec());
        };

        GamePlayer.OnCarSpeedChange += () =>
        {
            GamingUIView.RefreshMoneyBar(GamePlayer.GetCurMoneyPerSec());
        };

        GamePlayer.OnPlayerLevelUp += DialogManger.Instance.OpenLevelUpDialog;

        if(!m_GamingUIView) {
			m_GamingUIView = UIRuntimeUtility.CreateUI_base("GamingUI", m_MainCanvas.transform, 0, 0, 0, 0, 0, 0, 1, 1, 0.5f, 0.5f).gameObject.AddComponent<GamingUIView>();
            m_GamingUIView.transform.SetAsFirstSibling();
        }

        GamingUIView.Setup(ConfigMgr.GetConfig<GamingUIResInfoAsset>().Infos[0]);

        GamePlayer.OnMaxCarLevelUp = (int level) => {
            GamingUIView.ShopGroup.UpdateMainShopButton();
        };

        //刷新左上角金钱
        GamingUIView.RefreshMoneyBar (GamePlayer.GetCurMoneyPerSec ());

		if (GamePlayer.NewGuideStep > 0 && GamePlayer.NewGuideStep < 5 && NewPlayerGuide) {
			if (!NewPlayerGuideManager.HasInstance) {
				ResourcesLoadBridge.LoadPrefab(ConfigMgr.GetConfig<GameInfo>().NewGuideViewAssetPath, (GameObject prefab, object[] objs) =>
					{
						if (prefab)
						{
							prefab.transform.SetParent(MainCanvas.transform, false);
							prefab.transform.SetAsLastSibling();
							NewGuideView infoView = prefab.GetComponent<NewGuideView>();
							if (!infoView)
							{
								infoView = prefab.AddComponent<NewGuideView>();
							}
							NewPlayerGuideManager.CreateInstance(infoView, GamePlayer.NewGuideStep);
							//在新手引导结束后，开启带120v的免费礼包
							NewPlayerGuideManager.Instance.OnGuideMgrDestroy += () => {
								if(Instance) {
									GiftManager.CreateInstance(Instance.gameObject);
								}
							};
						}
					});
			}
		}
		else
		{
            long earning = GamePlayer.GetOfflineEarning();
            if (GamePlayer.IsOfflineEarningShow()) {
                _openCollectNotifyView(earning);
            }
            GiftManager.CreateInstance(gameObject);
        }

        List<Car> racingCars = GamePlayer.GetRacingCars();
        for (int i=0;i<racingCars.Count;i++)
        {
            CarGroup.AddRacingCar(racingCars[i]);
        }

        AudioManager.Instance.MuteAC = !GamePlayer.IsSoundOn;
        AudioManager.Instance.MuteBGM = !GamePlayer.IsMusicOn;

        var rushBuff = GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff");
        if (rushBuff != null) {
            if(!AudioManager.Instance.IsBGMPlaying(AudioAssetInfo.GetLoadPathFromIndex(5))) {
                AudioManager.Instance.PlayBGM(AudioAssetInfo.GetLoadPathFromIndex(5));
            }
        }
        else {
            if (!AudioManager.Instance.IsBGMPlaying(AudioAssetInfo.GetLoadPathFromIndex(6))) {
                AudioManager.Instance.PlayBGM(AudioAssetInfo.GetLoadPathFromIndex(6));
            }
        }

        GamePlayer.RefreshOfflineGlobalBuff ();

		ResourcesLoadBridge.LoadPrefab ("Objects/Airdrop/TransportPlane", (GameObject prefab, object[] objs) => {
			if (prefab) {
				prefab.transform.SetParent (m_MainCanvas.transform, false);
			}
		});
    }

    public void OpenBox ()
    {
    }

	public void PlayEffect(string path , Action<GameObject> callback)
	{
		ResourcesLoadBridge.LoadPrefab (path, (GameObject prefab , object[] objs) => {
			if(prefab)
			{
				prefab.transform.SetParent(EffectLayer, false);
				if(callback !=null)
					callback(prefab);
			}
		});
	}

	public void PlayDestroyEffect()
	{
		DelayActionManager.Instance.AddDelayAction (new DelayBySeconds(0.6f, () => {
			PlayEffect("Effect/PSmoke/ParticleSmoke", (prefab) => {
				if (prefab) {
					prefab.transform.position = Instance.GamingUIView.TrashButton.transform.position + new Vector3 (0, 1, 0);
				}
			});
		}));
	}

	public void PlayOpenGridEffect(int GridIndex, Action finishCallback)
	{
        PlayEffect("Effect/OpenGrid/OpenGrid", (go) =>
        {
            EffectHandle handle = go.GetComponent<EffectHandle>();
            if (handle) {
                handle.OnDestroy = finishCallback;
            }
            else {
                Debug.LogError("*** 未在Effect/OpenGrid/OpenGrid上找到EffectHandle组件. 完成回调将被忽略.");
            }

            Vector3 pos = GamingUIView.CarGrid.GetItemViewByIndex(GridIndex).transform.position;
            go.transform.position = pos;
        });
	}

    public void PlayMergeEffect(Car car1, Car newcar, bool spEffect = false, Action<string> animEvtCallback = null, Action finishCallback = null)
    {
        string prefabPath = "Effect/CarMerge/CarMerge";
        if (spEffect) {
            prefabPath = "Effect/CarMerge/CarMerge2";
        }
        PlayEffect(prefabPath, (go) =>
        {
            go.transform.position = GamingUIView.CarGrid.GetItemViewByIndex(newcar.SlotIndex).transform.position;

            Image carImage1 = go.transform.Find("Car-1").GetComponent<Image>();
            Image carImage2 = go.transform.Find("Car-2").GetComponent<Image>();
            Image carImage3 = go.transform.Find("Car-3").GetComponent<Image>();

            EffectHandle handle = go.GetComponent<EffectHandle>();
            if (handle) {
                handle.OnAnimDispatchStrEvt += animEvtCallback;
                handle.OnDestroy += finishCallback;
            }

            ResourcesLoadBridge.LoadSprite(car1.ParkingCarImg, (Sprite sp, object[] o) => {
                carImage1.sprite = sp;
                carImage2.sprite = sp;
            });
            ResourcesLoadBridge.LoadSprite(newcar.ParkingCarImg, (Sprite sp, object[] o) => {
                carImage3.sprite = sp; 
            });
        });
    }

    #region 暂停事件

    void OnEnable()
    {
        isPaused = false;
    }

    bool isPaused = false;
    public bool isAdPaused = false;
    float lastRealTime;

    /// <summary>
    /// 退出游戏返回
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == isPaused) {
            return;
        }

        if (isAdPaused) {
            if (!pauseStatus) {
                Debug.LogWarning("*** 游戏从广告暂停中恢复!");
                isAdPaused = false;
            }
            isPaused = pauseStatus;
            return;
        }

        if (pauseStatus)
        {
            Debug.LogWarning("* 游戏暂停!");
            lastRealTime = Time.realtimeSinceStartup;
            if (GamePlayer != null)
            {
                GamePlayer.SavePlayerData();
            }
        }
        else
        {
            Debug.LogWarning("* 游戏恢复!");
            long earning = GamePlayer.EarningWhenPaused(Time.realtimeSinceStartup - lastRealTime);

            if (GamePlayer.IsPauseEarningShow(Time.realtimeSinceStartup - lastRealTime)) {
                _openCollectNotifyView(earning);
            }
            GamePlayer.RefreshGlobalBuff(Time.realtimeSinceStartup - lastRealTime);
        }
        isPaused = pauseStatus;
    }

    /// <summary>
    /// 打开离线收益界面
    /// </summary>
    void _openCollectNotifyView(long money)
    {
        DialogManger.Instance.OpenCollectNotifyViewDialog(money, (gos) =>
        {
            AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
            DestroyObject(gos.gameObject);
            QueueActionManager.Next();
        }, (gos) =>//双倍 
        {
            if (SDKManager.HasInstance) {
                SDKManager.Instance.RequestAd(SDKManager.AdPlaceEnum.DoubleIncome, () => {
                    addDoubleOfflineMoney(gos.gameObject, money);
                }, () => {
                    Debug.LogWarning("** 广告获取失败");
                });
            }
            else {
                addDoubleOfflineMoney(gos.gameObject, money);
            }
        });
    }

    void addDoubleOfflineMoney(GameObject collectNotifyView, long money)
    {
        AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
        DestroyObject(collectNotifyView.gameObject);
        GamePlayer.Money += money;
        for (int i = 0; i < 12; i++)
            GamingUIView.PlayOfflineAddMoneyEffect();
        QueueActionManager.Next();
    }
    #endregion
    
    void OnApplicationFocus(bool hasFocus)
    {
    }

    void OnApplicationQuit()
    {
        if (GamePlayer != null)
        {
            GamePlayer.SavePlayerData();
        }
    }
}
