/*
 * Builds the car shop window from a loaded prefab, fills it with one item view per shop entry, and
 * keeps the money label and item states in step with the player's money. It also decides, once per
 * window, whether closing it may go through an exit ad. CreateShopWindow loads the prefab, calls
 * Setup, registers the window with the gaming UI and then runs ShopUpdate. While enabled, the
 * window listens for money and language changes. The same file holds a sprite cache that splits
 * "atlas@sprite" paths, loads a whole atlas on its first request and answers later requests from
 * memory.
 */
using DG.Tweening;
using Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindowView : MonoBehaviour
{

    /// <summary>
    /// Created on first use and shared by every shop window; weight 0.7 goes with the value false
    /// and weight 0.3 with true.
    /// </summary>
    protected static RandomPool _freeBtnRP
    {
        get
        {
            if (m_freeBtnRP == null)
            {
                m_freeBtnRP = new RandomPool(new float[] { 0.7f, 0.3f }, new object[] { false, true }, 10, 1);
            }
            return m_freeBtnRP;
        }
    }
    /// <summary>
    /// Created on first use and shared across windows; weight 0.9 goes with false and 0.1 with
    /// true. Setup draws from it to decide whether closing this window may show an ad.
    /// </summary>
    protected static RandomPool _exitBtnRP
    {
        get
        {
            if (m_exitBtnRP == null)
            {
                m_exitBtnRP = new RandomPool(new float[] { 0.9f, 0.1f }, new object[] { false, true }, 10, 1);
            }
            return m_exitBtnRP;
        }
    }

    /// <summary>
    /// The prefab loads asynchronously, so the window exists only once the callback runs, and
    /// nothing is created if the load returns no prefab. A prefab without the component gets one
    /// added before Setup.
    /// </summary>
    public static void CreateShopWindow(Transform parent, long money, Action<int, long> OnBuyCallBack, Action OnCloseWindow = null)
    {
        Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().ShopAssetPath,
            (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(parent, false);
                    ShopWindowView mWin = prefab.GetComponent<ShopWindowView>();
                    if (!mWin)
                    {
                        mWin = prefab.gameObject.AddComponent<ShopWindowView>();
                    }
                    mWin.Setup(money, OnBuyCallBack, OnCloseWindow);
                    Main.Instance.GamingUIView.ShopWindow = mWin;
                    mWin.ShopUpdate();
                    // With free buying on, only the first item whose OpenLevel equals the player's
                    // MaxCarLevel gets the free button; the break stops after that match.
                    if (Main.Instance.CanFreeBuy)
                    {
                        for (int i = 0; i < mWin.viewList.Count; i++)
                        {
                            if (mWin.viewList[i].OpenLevel == Main.Instance.GamePlayer.MaxCarLevel)
                            {
                                mWin.viewList[i].isShowFreeButton = true;
                                break;
                            }
                        }
                    }
                }
            });
    }

    private static RandomPool m_freeBtnRP;
    private static RandomPool m_exitBtnRP;
    private bool _isInit = false;
    private Tween tw;
    public int randomFreeNum = 0;
    private Button _CloseBtn;
    private Transform _content;
    private Text _playerMoneyNum;
    /// <summary>
    /// Value animated by the money counter tween, which reads it on every update to redraw the
    /// label.
    /// </summary>
    private long nowMoney;
    private Image _contentBG;
    private Action _onCloseWindow;
    /// <summary>
    /// m_hasExitAdRequest holds this window's draw from the pool, while m_hasExitAd is filled later
    /// by the SDK readiness callback. Both must be true for closing to go through the ad.
    /// </summary>
    private bool m_hasExitAdRequest = false;
    private bool m_hasExitAd = false;
    /// <summary>
    /// Item views in the same order as GameCarShop.InfoList; ShopUpdate relies on index i naming
    /// the same entry in both lists.
    /// </summary>
    List<ShopWindowItemView> viewList = new List<ShopWindowItemView>();

    void Awake()
    {
        _CloseBtn = transform.Find("Content/CloseBtn").GetComponent<Button>();
        _content = transform.Find("Content/Scroll View/Viewport/Content");
        _playerMoneyNum = transform.Find("Content/MoneyTex/MoneyNum").GetComponent<Text>();
        _contentBG = transform.Find("Content").GetComponent<Image>();
        // A CanvasGroup with alpha 0 keeps the money label invisible while leaving it in the
        // layout.
        transform.Find("Content/MoneyTex").gameObject.AddComponent<CanvasGroup>().alpha = 0;
    }


    /// <summary>
    /// OnDisable undoes these subscriptions, so toggling the window never stacks handlers, and the
    /// screen mask stays on exactly as long as the window is enabled.
    /// </summary>
    void OnEnable()
    {
        Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;
        Main.Instance.GamePlayer.OnMoneyChange += _innerShopUpdate;
        if (MaskUIManager.HasInstance)
        {
            MaskUIManager.Instance.EnableMask();
        }
    }

    void OnDisable()
    {
        Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;
        Main.Instance.GamePlayer.OnMoneyChange -= _innerShopUpdate;
        // Kills a running counter tween so it stops writing to the label of a disabled window.
        if (tw != null)
        {
            tw.Kill();
            tw = null;
        }
        if (MaskUIManager.HasInstance)
        {
            MaskUIManager.Instance.DisableMask();
        }
    }

    /// <summary>
    /// The money-change amount m is passed on as the sum just added, so the counter animates from
    /// the old total up to the new one.
    /// </summary>
    private void _innerShopUpdate(long m)
    {
        _updateMoneyUI(m);
        ShopUpdate();
    }

    void OnDestroy()
    {
        _CloseBtn.onClick.RemoveAllListeners();
        _onCloseWindow = null;
        if (viewList != null)
        {
            viewList.Clear();
            viewList = null;
        }
        if (tw != null)
        {
            tw.Kill();
            tw = null;
        }
    }

    /// <summary>
    /// Refreshes each item from the entry at the same index. For the first 26 items it also passes
    /// the entry four places ahead as the unlock data, so item 0 gets entry 4 and item 25 gets
    /// entry 29.
    /// </summary>
    public void ShopUpdate()
    {
        for (int i = 0; i < viewList.Count; i++)
        {
            viewList[i].ItemUpdate(Main.Instance.GameCarShop.InfoList[i]);
            if (i < 26)
            {
                viewList[i].ItemUpdateUnlock(Main.Instance.GameCarShop.InfoList[i + 4]);
            }
        }
    }

    private void _updateMoneyUI(long addMoney)
    {
        // Starts the counter at the total before the change. For example, Money 1000 after adding
        // 200 gives a start of 800, and the tween counts up to 1000 over one second.
        nowMoney = Main.Instance.GamePlayer.Money - addMoney;
        // The previous tween is killed first so two tweens never write nowMoney at the same time.
        if (tw != null)
        {
            tw.Kill();
        }
        tw = DOTween.To(() => { return nowMoney; },
                        (x) => { nowMoney = x; },
                        Main.Instance.GamePlayer.Money, 1)
                .OnUpdate(() =>
                {
                    _playerMoneyNum.text = MoneyUnit.MoneyToStr(nowMoney);
                });

    }

    /// <summary>
    /// Must run after Awake, because it uses the close button, content root and label found there.
    /// If the shop has no entries, the window is deactivated instead of filled.
    /// </summary>
    public void Setup(long money, Action<int, long> OnBuyCallBack, Action OnCloseWindow = null)
    {
        List<ShopItemViewInfo> viewDataList = Main.Instance.GameCarShop.InfoList;
        _onCloseWindow = OnCloseWindow;

        // The pool is drawn once per window, and ad readiness is asked for only when the draw is
        // true. The answer arrives through a callback, which may come after the player has already
        // closed the window.
        m_hasExitAdRequest = (bool)_exitBtnRP.PopValueFromRandomPool(0, 1);
        if (m_hasExitAdRequest && SDKManager.HasInstance)
        {
            SDKManager.Instance.HasAdIsReady(SDKManager.AdPlaceEnum.ExitShop, (hasAd) =>
            {
                m_hasExitAd = hasAd;
            });
        }

        _CloseBtn.onClick.AddListener(_onClose);
        if (viewDataList != null && viewDataList.Count > 0)
        {
            for (int i = 0; i < viewDataList.Count; i++)
            {
                // viewList is handed to Create; ShopUpdate and _onLanguageChanged later walk that
                // same list.
                ShopWindowItemView.Create(_content, viewDataList[i], OnBuyCallBack, viewList);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
        _playerMoneyNum.text = MoneyUnit.MoneyToStr(money);
        // Applies the localized free-button sprite to the item views just created.
        _onLanguageChanged();
        _isInit = true;
    }

    /// <summary>
    /// Every path plays sound index 0 and destroys the window. The ad is requested only when this
    /// window's draw was true and the SDK reported an ad as ready.
    /// </summary>
    private void _onClose()
    {
        if (m_hasExitAdRequest && m_hasExitAd)
        {
            if (SDKManager.HasInstance)
            {
                SDKManager.Instance.RequestAd(SDKManager.AdPlaceEnum.ExitShop, () =>
                {
                    if (_onCloseWindow != null)
                    {
                        _onCloseWindow.Invoke();
                    }
                    AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
                    Destroy(gameObject);
                }, () =>
                {
                    Debug.LogWarning("** 广告获取失败");
                    if (_onCloseWindow != null)
                    {
                        _onCloseWindow.Invoke();
                    }
                    AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
                    Destroy(gameObject);
                });
            }
            else
            {
                Debug.Log("创建广告 >  testCode : rdPool.length = " + _exitBtnRP.GetRandomPoolLength);
                if (_onCloseWindow != null)
                {
                    _onCloseWindow.Invoke();
                }
                AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
                Destroy(gameObject);
            }
        }
        else
        {
            if (_onCloseWindow != null)
            {
                _onCloseWindow.Invoke();
            }
            AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
            Destroy(gameObject);
        }
    }

    private void _onLanguageChanged()
    {
        for (int i = 0; i < viewList.Count; i++)
        {
            // Reloads the free image in the current language on every item view.
            CommonFunction.Instance.ImageChangeSprite("free", viewList[i]._freeImg);
        }
    }

}

/// <summary>
/// Caches sprites by atlas path, then by sprite name. Instance stays null until CreateInstance
/// runs, and the constructor is the only place the loader hook is attached, so it is attached once.
/// </summary>
public class SpritesCacheManager
{
    private static SpritesCacheManager _instance;
    private Dictionary<string, Dictionary<string, Sprite>> _dataDic;

    private SpritesCacheManager()
    {
        _dataDic = new Dictionary<string, Dictionary<string, Sprite>>();
        Framework.ResourcesLoadBridge.LoadSpriteHook += LoadSpriteHook;
    }

    public static SpritesCacheManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public static void CreateInstance()
    {
        if (_instance == null)
        {
            _instance = new SpritesCacheManager();
        }
    }

    /// <summary>
    /// Splits "atlas@sprite" at '@'. A cached atlas answers at once, and a missing name in it is
    /// logged and answered with null. An uncached atlas is loaded whole, every sprite is stored by
    /// name, and the requested one goes to finishCallback. If the load yields no sprites, nothing
    /// is cached, so a later request tries again.
    /// </summary>
    private void LoadSpriteHook(string path, Action<Sprite, object[]> finishCallback, object[] param)
    {
        string absPath = path;
        string spName = string.Empty;
        bool hasSpName = path.Contains("@");
        if (hasSpName)
        {
            string[] strs = path.Split(new char[] { '@' });
            absPath = strs[0];
            spName = strs[1];
        }
        if (_dataDic.ContainsKey(absPath))
        {
            if (_dataDic[absPath].ContainsKey(spName))
            {
                finishCallback(_dataDic[absPath][spName], param);
            }
            else
            {
                Debug.LogError("*** SpritesCacheManager.LoadSpriteHook Error : 没有找到Sprite :" + path);
                finishCallback(null, param);
            }
        }
        else
        {
            Framework.ResourcesLoadBridge.LoadAll<Sprite>(absPath,
                (sprites, objs) =>
                {
                    Sprite sp = null;
                    if (sprites != null && sprites.Length > 0)
                    {
                        _dataDic[absPath] = new Dictionary<string, Sprite>();
                        foreach (Sprite item in sprites)
                        {
                            _dataDic[absPath].Add(item.name, item);
                            if (item.name == spName)
                            {
                                sp = item;
                            }
                        }
                    }
                    finishCallback(sp, param);
                });
        }
    }
}
