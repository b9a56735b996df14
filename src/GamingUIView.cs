/*
 * Builds and runs the main gameplay HUD. Setup loads each part that is not already assigned from
 * the prefab paths in a GamingUIResInfo and parents it. It then subscribes the money and
 * experience bars to the player's change events, and OnDestroy removes those subscriptions. The
 * race track's star arrows mirror how many racing slots are filled, and they add or remove a
 * global buff at ten cars. The Play*Effect methods load particle prefabs and fly them with DOTween
 * to the experience or money bar.
 */
using DG.Tweening;
using Framework;
using Framework.Extends;
using UnityEngine;
using UnityEngine.UI;


public class GamingUIView : MonoBehaviour
{
    public Image Background;
    public CarGridView CarGrid;
    public ExpBarComponent ExpBar;
    public MoneyBarComponent MoneyBar;
    public PerMoneyBarComponent perMoneyBar;
    public ShopComponent ShopGroup;
    public GameObject SpeedUpBtn;
    public ShopWindowView ShopWindow;

    public GamingUIResInfo info               { get { return _info; } }

    private GameObject _raceTrack;
    private GamingUIResInfo _info;

    private GameObject _starArrowGroup;
    public EndPointView EndPoint;
    private GameObject arrowEffect;
    private Text _arrowText;private Image _arrowIcon;

    public Button LeftButton;
    public Button TrashButton;
    public Transform TrashButtonEffectPoint;
    public Button SettingButton;

    private bool _isInit;

    private void Start()
    {
        // Start reads SpeedUpBtn again from a child, overriding any Inspector value, and hides it
        // when no GlobalRushBuff is running at that moment.
        SpeedUpBtn = transform.Find("SpeedUpBtn").gameObject;

        var buff = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff");
        if (buff == null)
        {
            SpeedUpBtn.SetActive(false);
        }
        // Paired with the removal in OnDestroy.
        Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;
    }

    public void Setup(GamingUIResInfo info)
    {
        _info = info;

        // Every block below loads a part only while its field is still empty, so parts assigned in
        // the Inspector or by an earlier call are kept.
        if (!Background)
        {
            ResourcesLoadBridge.LoadPrefab(_info.Background, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(Main.Instance.StaticCanvas.transform, false);
                    Background = prefab.GetComponent<Image>();
                }
            });
        }

        if (!_raceTrack)
        {
            ResourcesLoadBridge.LoadPrefab(_info.RaceTrack, (prefab, objs) =>
            {
                if (prefab)
                {
                    _raceTrack = prefab;
                    // The finish point view is a child named finshIcon inside the race track
                    // prefab.
                    EndPoint = _raceTrack.transform.Find("finshIcon").GetComponent<EndPointView>();
                    _raceTrack.transform.SetParent(transform, false);
                }
            });
        }

        if (!CarGrid)
        {
            ResourcesLoadBridge.LoadPrefab(_info.CarGrid, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    CarGrid = prefab.GetComponent<CarGridView>();
                }
            });
        }

        if (!ExpBar)
        {
            ResourcesLoadBridge.LoadPrefab(_info.LevelBar, (prefab, objs) =>
            {

                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    ExpBar = prefab.GetComponent<ExpBarComponent>();
                }
            });
        }

        if (!MoneyBar)
        {
            ResourcesLoadBridge.LoadPrefab(_info.MoneyBar, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    MoneyBar = prefab.GetComponent<MoneyBarComponent>();
                }
            });
        }

        if (!perMoneyBar)
        {
            ResourcesLoadBridge.LoadPrefab(_info.PerMoneyBar, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    perMoneyBar = prefab.GetComponent<PerMoneyBarComponent>();
                }
            });
        }

        if (!ShopGroup)
        {
            ResourcesLoadBridge.LoadPrefab(_info.ShopGroup, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    ShopGroup = prefab.GetComponent<ShopComponent>();
                }
            });
        }

        if (!LeftButton)
        {
            // LeftButton is loaded from the SpeedUpBtn prefab path.
            ResourcesLoadBridge.LoadPrefab(_info.SpeedUpBtn, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    LeftButton = prefab.GetComponent<Button>();
                }
            });
        }

        if (!TrashButton)
        {
            ResourcesLoadBridge.LoadPrefab(_info.TrashBtn, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    TrashButton = prefab.GetComponent<Button>();
                }
            });
        }

        // From here on, fields filled by load callbacks are used directly. TrashButton,
        // _raceTrack, CarGrid, MoneyBar, ExpBar and ShopGroup must already be set when these lines
        // run.
        if (!TrashButtonEffectPoint)
        {
            TrashButtonEffectPoint = TrashButton.transform.Find("EffectPoint");
        }

        if (!_starArrowGroup)
        {
            _starArrowGroup = _raceTrack.transform.Find("content/StarArrowGroup").gameObject;
        }

        if (!_arrowText)
        {
            _arrowText = _raceTrack.transform.Find("content/Text").GetComponent<Text>();
            _arrowIcon = _arrowText.transform.Find("Image").GetComponent<Image>();
        }

        if (!SettingButton)
        {
            ResourcesLoadBridge.LoadPrefab(_info.SettingBtn, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(transform, false);
                    SettingButton = prefab.GetComponent<Button>();
                }
            });
        }

        // Each Setup call adds another listener; OnDestroy removes all of them.
        if (SettingButton)
            SettingButton.onClick.AddListener(() => {
                AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
                DialogManger.Instance.OpenSettingWindowDialog(null);
            });

        CarGrid.RefreshData(0);

        MoneyBar.UpdateMoney(0);
        Main.Instance.GamePlayer.OnMoneyChange += MoneyBar.UpdateMoney;
        // Refreshes once with fading before subscribing, so the bar eases to the current fraction
        // without waiting for a change event. The one-argument overload is the one that matches
        // the event's handler shape.
        ExpBar.UpdateExp(0);
        Main.Instance.GamePlayer.OnExperienceChange += ExpBar.UpdateExp;
        ShopGroup.UpdateMainShopButton();
        RefreshDataStartArrowUI();

        _isInit = true;

        Invoke("MainUILanguageShow", 0.1f);
    }

    void MainUILanguageShow()
    {
        _onLanguageChanged();
    }

    void OnDestroy()
    {
        if(SettingButton)
            SettingButton.onClick.RemoveAllListeners();

        // Background is parented to the static canvas rather than to this object, so it would
        // outlive this object without this explicit destroy.
        if (Background)
        {
            GameObject.Destroy(Background.gameObject);
            Background = null;
        }
        Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;
        // These removals use the same bar instances that Setup subscribed, so MoneyBar and ExpBar
        // must still be set here.
        Main.Instance.GamePlayer.OnMoneyChange -= MoneyBar.UpdateMoney;
        Main.Instance.GamePlayer.OnExperienceChange -= ExpBar.UpdateExp;
    }

    public void RefreshDataStartArrowUI()
    {
        // Clears the old arrows first so that repeated calls don't stack them.
        _starArrowGroup.transform.DisposeChildren();
        var player = Main.Instance.GamePlayer;
        var cap = player.MaxRacingCap;
        // Loads one arrow per racing slot. The callback compares the loop variable i with
        // RacingCarNum and disables the arrow's button when i is lower.
        for (int i = 0; i < cap; i++)
        {
            ResourcesLoadBridge.LoadPrefab(_info.StarArrowBtn, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(_starArrowGroup.transform, false);
                    if (i < player.RacingCarNum)
                        prefab.GetComponent<Button>().interactable = false;
                }
            });
        }
        // Above nine racing cars, the label shows +10% and GlobalMaxCullOnTraceBuff is added if
        // missing. Otherwise the label reads count/cap, so 4 of 10 gives "4/10", and any existing
        // buff is finished and removed.
        if (Main.Instance.GamePlayer.RacingCarNum > 9)
        {
            _arrowText.text = "+10%";
            _arrowIcon.gameObject.SetActive(true);
            var buff = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalMaxCullOnTraceBuff");
            if (buff == null)
            {
                Main.Instance.GamePlayer.CarMgr.AddGlobalBuffComponent(new GlobalMaxCullOnTraceBuff());
            }
        }
        else
        {
            _arrowText.text = Main.Instance.GamePlayer.RacingCarNum.ToString() + "/" + cap.ToString();
            _arrowIcon.gameObject.SetActive(false);
            var buff = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalMaxCullOnTraceBuff");
            if (buff != null)
            {
                buff.m_OnBuffFinish();
                Main.Instance.GamePlayer.CarMgr.RemoveGlobalBuffComponent(buff);
            }
        }
    }

    public void RefreshMoneyBar(long moneyPerSec)
    {
        // Appends /SEC to the formatted per-second income.
        perMoneyBar.PerSecText.text = MoneyUnit.MoneyToStr(moneyPerSec) + "/SEC";
    }

    public void PlayExpEffect(Vector3 startPos)
    {
        ResourcesLoadBridge.LoadPrefab("Effect/exp/EXP", (go, objs) =>
        {
            if (go)
            {
                // Clearing ParticleSmoke2 first means no particles emitted at the prefab's load
                // position remain once it is moved.
                go.transform.Find("ParticleSmoke2").GetComponent<ParticleSystem>().Clear();
                go.transform.SetParent(Main.Instance.EffectLayer, false);
                go.transform.position = startPos;
                // The target is the experience bar's Background child; the effect flies there in 1
                // second.
                RectTransform target = ExpBar.transform.Find("Background") as RectTransform;
                go.transform.DOMove( target.position, 1 ).OnComplete( () =>
                {
                    // On arrival, the target shakes about z with strength 30 for 0.6 seconds and
                    // then has its rotation reset. Meanwhile it scales to 1.2 in 0.1 seconds and
                    // back to 1 after a 0.4-second delay.
                    target.DOShakeRotation( 0.6f, new Vector3( 0, 0, 30 ), 30, 30 ).OnComplete( () =>
                    {
                        target.rotation = Quaternion.identity;
                    } ).SetAutoKill();
                    target.DOScale( Vector3.one * 1.2f, 0.1f ).SetAutoKill();
                    target.DOScale( Vector3.one, 0.1f ).SetDelay( 0.4f ).SetAutoKill();
                });
            }
        });
    }

    public void PlayComboAddMoneyEffect(Vector3 startPos)
    {
        ResourcesLoadBridge.LoadPrefab("Effect/exp/MoneyAdd", (go, objs) =>
        {
            if (go)
            {
                go.transform.Find("ParticleSmoke2").GetComponent<ParticleSystem>().Clear();
                go.transform.SetParent(Main.Instance.EffectLayer, false);
                go.transform.position = startPos;
                // Flies to the money bar's Money/MoneyBG child in 0.8 seconds, with no arrival
                // reaction.
                var target = MoneyBar.transform.Find("Money/MoneyBG") as RectTransform;
                go.transform.DOMove( target.position, 0.8f );
            }
        });
    }

    public void PlayOfflineAddMoneyEffect()
    {
        ResourcesLoadBridge.LoadPrefab("Effect/exp/MoneyAdd1", (go, objs) =>
        {
            if (go)
            {
                var root = Main.Instance.MainCanvas.transform as RectTransform;

                var rect = root.rect;
                // Random start across the canvas's full width and the middle half of its height,
                // converted to world space. For a 1080x1920 rect, x falls in -540..540 and y in
                // -480..480.
                Vector3 startPos = root.TransformPoint(Random.Range(-rect.width / 2,rect.width /2), Random.Range(-rect.height/ 4, rect.height / 4), 0);

                go.transform.Find("ParticleSmoke2").GetComponent<ParticleSystem>().Clear();
                go.transform.SetParent(Main.Instance.EffectLayer, false);
                go.transform.position = startPos;
                // The same 1 to 1.5 second value serves as the EffectHandle's LifeTime and as the
                // flight duration.
                var delay = Random.Range(1, 1.5f);
                go.transform.GetComponent<EffectHandle>().LifeTime = delay;

                go.transform.DOMove(MoneyBar.transform.Find("Money/MoneyBG").position, delay);
            }
        });
    }

    private void _onLanguageChanged()
    {
    }
}
