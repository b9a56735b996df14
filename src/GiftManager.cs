/*
 * Singleton component that spawns gift cars onto free parking places. While enabled, a coroutine
 * fires at random intervals and each time rolls a level from a weighted pool scaled to the
 * player's highest car level, then adds a packaged car through the car manager. A placement effect
 * is parented to the grid cell, and the cell is refreshed when the effect is destroyed. Offline
 * time is also converted into gift cars in one batch on request.
 */
using System;
using System.Collections;
using Framework;
using UnityEngine;

public class GiftManager:MonoBehaviour
{
    private static GiftManager _instance;

    public Vector2 RamdomInterval = new Vector2(10f, 50f);

    private Coroutine _coreLoop;

    public static GiftManager Instance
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
    /// Reuses an existing instance. Otherwise it takes or adds the component on target, creating a
    /// new GameObject named GiftManager when target is null.
    /// </summary>
    public static GiftManager CreateInstance( GameObject target )
    {
        if ( !_instance )
        {
            if ( !target )
            {
                target = new GameObject( "GiftManager" );
            }

            _instance = target.GetComponent<GiftManager>();
            if ( !_instance )
            {
                _instance = target.AddComponent<GiftManager>();
            }
        }

        return _instance;
    }

    void Awake()
    {
        // Keeps the first instance; a later duplicate removes only its own component and leaves
        // its GameObject.
        if ( !_instance )
        {
            _instance = this;
        }
        else if ( _instance != this )
        {
            Destroy( this );
        }
    }

    void OnEnable()
    {
        // The handle is kept so OnDisable can stop this loop; disabling and re-enabling starts a
        // fresh one.
        _coreLoop = StartCoroutine(managerCoreLoop());
    }

    void OnDisable()
    {
        if (_coreLoop != null)
        {
            StopCoroutine(_coreLoop);
            _coreLoop = null;
        }
    }

    IEnumerator managerCoreLoop()
    {
        while (true)
        {
            // Waits a float Range between RamdomInterval.x and .y, which is 10 to 50 seconds by
            // default.
            yield return new WaitForSeconds( UnityEngine.Random.Range( RamdomInterval.x, RamdomInterval.y ) );
            CreateGift();
        }
    }

	
    #region private fields

    bool hasPlace;
    #endregion

    #region public methods

    /// <summary>
    /// 生成礼盒
    /// </summary>
    public void CreateGift()
    {
        var giftLv = GetRandomLevel( Main.Instance.GamePlayer.MaxCarLevel, 3 );
        // 99 marks the pool's special roll; it drops to level 1 when the player has fewer than six
        // parking spaces.
        if ( giftLv == 99 && Main.Instance.GamePlayer.MaxParkingSpaceCap < 6 )
        {
            giftLv = 1;
        }
        CreateGiftByLevel(giftLv);
    }

    public void CreateGiftByLevel( int level, bool isShopGift = false )
    {
        // A negative place id means there is no free place, so nothing is created.
        int placeId = Main.Instance.GamePlayer.CarMgr.findPlace();
        if ( placeId > -1 )
        {
            Car giftCar = new Car( Main.Instance.ConfigMgr.GetConfig<CarLevelInfo>().GetCarDataByLevel( level ) );
            giftCar.CarState = isShopGift ? eCarState.ShopPak : eCarState.Package;
            string giftPrefabPath = isShopGift ? "Objects/Gifts/AirdropGiftboxShop/AirdropGiftbox" : "Objects/Gifts/AirdropGiftbox/AirdropGiftbox";
            // The effect plays only if the car manager accepted the car at that place.
            if ( Main.Instance.GamePlayer.CarMgr.AddNewCar( giftCar, placeId ) )
            {
                Main.Instance.PlayEffect( giftPrefabPath, prefab =>
                {
                    if ( prefab )
                    {
                        prefab.transform.SetParent( Main.Instance.GamingUIView.CarGrid.datas[placeId].transform, false );
                        var effectHandle = prefab.GetComponent<EffectHandle>();
                        if ( effectHandle )
                        {
                            // Refreshes the cell when the airdrop effect ends, so its view updates
                            // from the car's state.
                            effectHandle.OnDestroy += () =>
                            {
                                var itemView = Main.Instance.GamingUIView.CarGrid.GetItemViewByIndex( placeId );
                                if ( itemView )
                                {
                                    itemView.RefreshStateByCarState();
                                }
                            };
                        }
                    }
                } );
            }
        }
        else
        {
            Debug.Log( "没有空位了" );
        }
    }//创建礼盒

    private int GetRandomLevel( int Level, int times )
    {
        int roll = (int)_randomPool.PopValueFromRandomPool(0, 3);
        int giftLevel = 0;
        switch ( roll )
        {
            case -1:
                giftLevel = 99;

                break;
            case 1:
                giftLevel = Level / 2 - 2;
                break;

            case 2:
                giftLevel = Level / 2 - 1;
                break;
            case 3:
                giftLevel = Level / 2 - 3;
                break;
            default:
                giftLevel = Level / 2;
                break;
        }
        // Floors ordinary results at 1: Level 5 with roll 3 gives 2-3 = -1, which is returned as
        // 1. A result of 99 passes through unchanged.
        return giftLevel < 1 ? 1 : giftLevel;
    }

    RandomPool m_randomPool = null;
    protected RandomPool _randomPool
    {
        get
        {
            if ( m_randomPool == null )
            {
                // Built once on first access. Weights 0.1, 0.48, 0.27, 0.1 and 0.05 pair with
                // rolls 0, 1, 2, 3 and -1, which GetRandomLevel maps to Level/2, Level/2-2,
                // Level/2-1, Level/2-3 and 99.
                m_randomPool = new RandomPool( new float[ 5 ] { 0.1f, 0.48f, 0.27f, 0.1f, 0.05f }, new object[ 5 ] { 0, 1, 2, 3, -1 }, 100, 1 );
            }
            return m_randomPool;
        }
    }
    #endregion

    public void GetOfflineGiftBox()
    {
        var currentTimestamp = Player.DateTimeToUnixTimestamp(DateTime.UtcNow);
        var offlineTime = currentTimestamp - Main.Instance.GamePlayer.LastQuitTime;
        // One gift per 50 offline seconds, so 260 seconds gives 5.
        var giftNum = (int)offlineTime / 50;
        var cycleBool = false;
        for (var i = 0; i < giftNum; i++)
        {
            int placeId = Main.Instance.GamePlayer.CarMgr.findPlace();
            if ( placeId > -1 )
            {
                var giftLv = GetRandomLevel( Main.Instance.GamePlayer.MaxCarLevel, 3 );
                if ( giftLv == 99 && Main.Instance.GamePlayer.MaxParkingSpaceCap < 6 )
                {
                    giftLv = 1;
                }
                Car giftCar = new Car( Main.Instance.ConfigMgr.GetConfig<CarLevelInfo>().GetCarDataByLevel( giftLv ) );
                giftCar.CarState = eCarState.Package;
                if ( Main.Instance.GamePlayer.CarMgr.AddNewCar( giftCar, placeId ) )
                {
                    cycleBool = true;
                }
            }
            else
            {
                // Stops at the first full grid, so any remaining gifts are dropped.
                break;
            }
        }
        // The grid is redrawn once after the batch, and only if at least one car was added.
        if (cycleBool)
        {
            Main.Instance.GamingUIView.CarGrid.RefreshData(0);
        }
    }
}
