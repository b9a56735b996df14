/*
 * Drives one slot of the car grid. Awake finds the child images by name, and the slot resolves its
 * car on each access through the player's car manager by slot index, then shows that car's icon,
 * level and state. Setup stores the index and calls RefreshStateByCarState, which loads the icon
 * and maps the car state to an IconVType. The IconVType setter then switches which images are
 * shown and fades their alpha. Pointer and drag events go straight to DragTackingManager, and both
 * gift box opening and the fly-back animation end by calling RefreshStateByCarState again.
 */
using System;
using System.Collections.Generic;
using Framework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CarGridItemView : MonoBehaviour,  IBeginDragHandler , IDragHandler , IEndDragHandler, IPointerEnterHandler , IPointerClickHandler
{

    private Image _racingStateImg = null;
    private Image _packageStateImg = null;

    /// <summary>
    /// Stays -1 until Setup; while it is -1, Car returns null.
    /// </summary>
    private int _index = -1;
    private bool _isInit = false;
    public bool isInit
    {
        get { return _isInit; }
    }

    private Transform _fEffectT;
    private Transform _blueCombineEffect;
    private RectTransform _carIconRT;
    private Image _carIcon;
    private Text _LevelTex;
    /// <summary>
    /// The temporary image and its tween for the fly-back move; both are set to null when the move
    /// completes.
    /// </summary>
    private Image FlyBackIcon;
    private Tween FlyBackAnim;
    private CanvasGroup _canvasGroup;
    public int Index
    {
        get { return _index; }
    }
    /// <summary>
    /// Each pointer handler forwards the event unchanged, and this view keeps no drag state of its
    /// own.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnPointerClick(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnBeginDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnEndDrag(eventData);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnPointerEnter(eventData);
    }
    public Sprite GetCarImage()
    {
        return _carIcon.sprite;
    }
    public Text GetCarLevelTex()
    {
        return _LevelTex;
    }

    public void ShowCombineEffect(bool onOff)
    {
        _blueCombineEffect.gameObject.SetActive(onOff);
    }
    /// <summary>
    /// 融合飞行动画碎片obj
    /// </summary>
    /// <param name="startPos">世界坐标</param>
    public void CreateFlyBackObj(Vector3 startPos)
    {
        // A running fly-back is killed first so only one tween moves the image. A temporary image
        // that still exists is reused.
        if (FlyBackAnim != null)
        {
            DOTween.Kill(FlyBackAnim);
            FlyBackAnim = null;
        }

        if (FlyBackIcon == null)
        {
            // The temporary image sits on the effect layer, sized like the car icon, and ignores
            // raycasts so it receives no pointer events.
            GameObject Obj=new GameObject("tmpFlyObj");
            FlyBackIcon = Obj.AddComponent<Image>();
            Obj.transform.SetParent(Main.Instance.EffectLayer, false);
            FlyBackIcon.rectTransform.sizeDelta = new Vector2(_carIcon.rectTransform.rect.width, _carIcon.rectTransform.rect.height);
            FlyBackIcon.raycastTarget = false;
            FlyBackIcon.preserveAspect = true;
        }

        FlyBackIcon.sprite = _carIcon.sprite;
        FlyBackIcon.transform.position = startPos;
        // Moves to this slot's world position in 0.2 s, then destroys the temporary object and
        // refreshes the slot from the car state.
        FlyBackAnim = FlyBackIcon.transform.DOMove(transform.position, 0.2f).OnComplete(() =>
        {
            GameObject.Destroy(FlyBackIcon.gameObject);
            FlyBackIcon = null;
            FlyBackAnim = null;
            RefreshStateByCarState();
        });
    }

    /// <summary>
    ///  融合飞行动画碎片obj
    /// </summary>
    /// <param name="pos">屏幕坐标</param>
    public void CreateFlyBackObj(Vector2 pos)
    {
        // The screen point is turned into world space by the main camera and then handled by the
        // world-space overload.
        Vector3 startPos = Camera.main.ScreenToWorldPoint(pos);
        CreateFlyBackObj(startPos);
    }
    #region editer
    void Awake()
    {
        // Visible fades this CanvasGroup.
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        
        // Awake expects children with these exact names: FilEffect, combineEffect, IconRect
        // holding CarIcon and Text, state and PackageState.
        _fEffectT = transform.Find("FilEffect");
        _blueCombineEffect = transform.Find("combineEffect");
        _blueCombineEffect.gameObject.SetActive(false);
        _carIconRT = transform.Find("IconRect").GetComponent<RectTransform>();
        _carIcon = _carIconRT.Find("CarIcon").GetComponent<Image>();
        _LevelTex = _carIconRT.Find("Text").GetComponent<Text>();
        _racingStateImg = transform.Find("state").GetComponent<Image>();
        _packageStateImg = transform.Find("PackageState").GetComponent<Image>();
        // The sprite that the package image holds at Awake is kept as the plain egg used for
        // PackageState.
        _eggSp = _packageStateImg.sprite;
        // The field already holds Normal, so this hits the Normal-to-Normal branch. With no car
        // set yet, that branch hides the level text.
        IconVType = IconVTypeEnum.Normal;
    }

    void Start()
    {
        if (this.Car != null)
        {
            // When a car is already set at Start, the refresh runs one frame later through
            // DelayActionManager.
            DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() =>
            {
                RefreshStateByCarState();
            }));
        }
    }
    #endregion


    private bool _visible;
    public bool Visible
    {
        get
        {
            return _visible;
        }

        set
        {
            _visible = value;
            // Only the CanvasGroup alpha changes; its interactable and blocksRaycasts settings are
            // left as they are.
            _canvasGroup.alpha = _visible ? 1f : 0f;
        }
    }

    public enum IconVTypeEnum
    {
        Unset,
        Normal,
        GhostIcon,
        GhostIconWithRacingTag,
        HiddenIcon, 
        PackageState,
        ShopPackState
    }

    private IconVTypeEnum m_iconVType = IconVTypeEnum.Normal;

    public IconVTypeEnum IconVType
    {
        get
        {
            return m_iconVType;
        }
        set
        {
            // Normal to Normal still recomputes the level text visibility, because the sprite or
            // car may have changed since the last call. Any other repeated value returns without
            // work.
            if(m_iconVType == IconVTypeEnum.Normal && value == IconVTypeEnum.Normal)
            {
                _LevelTex.enabled = _carIcon.sprite && this.Car!=null && this.Car.InfoType == CarLevelInfoItemType.Normal;
                return;
            }
            if (m_iconVType == value) return;
            m_iconVType = value;

            // Running fades are killed before new ones start, so a quick change such as Ghost to
            // Normal never leaves two tweens on the same color.
            if(_carIconTweener != null)
            {
                DOTween.Kill(_carIconTweener);
            }
            if (_levelTexTweener != null)
            {
                DOTween.Kill(_levelTexTweener);
            }
            switch(m_iconVType)
            {
                case IconVTypeEnum.GhostIcon:
                    {
                        _carIcon.enabled = true;
                        // Ghost states fade the icon and level text to half alpha over 0.25 s; the
                        // racing-tag variant also shows the state image.
                        _carIconTweener = _carIcon.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.25f);

                        // The level number shows only when an icon sprite is loaded, a car is
                        // present and its type is Normal.
                        _LevelTex.enabled =  _carIcon.sprite && this.Car!= null && this.Car.InfoType == CarLevelInfoItemType.Normal;
                        _levelTexTweener = _LevelTex.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.25f);

                        _packageStateImg.enabled = false;
                        _racingStateImg.enabled = false;
                    }
                    break;
                case IconVTypeEnum.GhostIconWithRacingTag:
                    {
                        _carIcon.enabled = true;
                        _carIconTweener = _carIcon.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.25f);

                        _LevelTex.enabled = _carIcon.sprite && this.Car != null && this.Car.InfoType == CarLevelInfoItemType.Normal;
                        _levelTexTweener = _LevelTex.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.25f);

                        _packageStateImg.enabled = false;
                        _racingStateImg.enabled = true;
                    }
                    break;
                case IconVTypeEnum.HiddenIcon:
                    {
                        _carIcon.enabled = false;
                        _LevelTex.enabled = false;
                        _packageStateImg.enabled = false;
                        _racingStateImg.enabled = false;
                    }
                    break;
                case IconVTypeEnum.ShopPackState:
                    {
                        _carIcon.enabled = false;
                        _LevelTex.enabled = false;
                        // The gold egg sprite is loaded the first time it is needed and kept in
                        // _eggSpGold for later calls. The package image is set only when the car
                        // really is in ShopPak.
                        if(this.Car!=null && this.Car.CarState == eCarState.ShopPak)
                        {
                            if (!_eggSpGold)
                            {
                                ResourcesLoadBridge.LoadSprite("Textures/UI@egg02", ((sp, obj) =>
                                {
                                    if (sp)
                                    {
                                        _eggSpGold = sp;
                                        _packageStateImg.sprite = _eggSpGold;
                                    }
                                }));
                            }
                            else
                            {
                                _packageStateImg.sprite = _eggSpGold;
                            }
                            _packageStateImg.enabled = true;
                        }
                        _racingStateImg.enabled = false;
                    }
                    break;
                case IconVTypeEnum.PackageState:
                    {
                        _carIcon.enabled = false;
                        _LevelTex.enabled = false;
                        if(this.Car!=null && this.Car.CarState == eCarState.Package)
                        {
                            // Plain packages use the egg sprite captured in Awake, which replaces
                            // any gold sprite set earlier.
                            _packageStateImg.sprite = _eggSp;
                            _packageStateImg.enabled = true;
                        }
                        _racingStateImg.enabled = false;
                    }
                    break;
                case IconVTypeEnum.Normal:
                    {
                        _carIcon.enabled = true;
                        // Normal fades the icon and level text back to full alpha.
                        _carIconTweener = _carIcon.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);

                        _LevelTex.enabled = _carIcon.sprite && this.Car != null && this.Car.InfoType == CarLevelInfoItemType.Normal;
                        _levelTexTweener = _LevelTex.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);

                        _packageStateImg.enabled = false;
                        _racingStateImg.enabled = false;
                    }
                    break;
            }
        }
    }
    private bool _isHold = false;
    public bool HoldingEffect
    {
        get
        {
            return _isHold;
        }

        set
        {
            _isHold = value;
            // The effect object's active state is changed only when it differs from the requested
            // one.
            if (_isHold)
            {
                if (!_fEffectT.gameObject.activeSelf)
                {
                    _fEffectT.gameObject.SetActive(true);
                }
            }
            else
            {
                if (_fEffectT.gameObject.activeSelf)
                {
                    _fEffectT.gameObject.SetActive(false);
                }
            }
        }
    }

    public Car Car
    {
        get
        {
            // Looked up on every access, so the slot follows whatever car the manager holds at
            // this index right now.
            if (Index > -1)
            {
                return Main.Instance.GamePlayer.CarMgr.GetCarByIndex(_index);
            }
            return null;
        }
    }

    public bool HasCar
    {
        get { return Car != null; }
    }

    private Sprite _eggSp;
    private Sprite _eggSpGold;
    private Dictionary<string, GameObject> _effList = new Dictionary<string, GameObject>();
    /// <summary>
    /// Reuses the object cached for the path; otherwise it requests a load and caches the result in
    /// the callback. The object is moved onto the effect layer at this slot's position and
    /// activated only if handle is set when the check runs.
    /// </summary>
    private void _addNewEffect(string path)
    {
        GameObject handle= null;
        if(_effList.ContainsKey(path))
        {
            handle = _effList[path];
        }
        else
        {
            ResourcesLoadBridge.LoadPrefab(path, (prefab, objs) =>
           {
               if (prefab)
               {
                   _effList.Add(path, prefab);
                   handle = _effList[path];
               }
           });
        }
        if (handle)
        {
            handle.transform.SetParent(Main.Instance.EffectLayer, false);
            handle.transform.position = this.transform.position;
            if (!handle.activeSelf)
            {
                handle.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Removes the cached object for the path and destroys it; nothing happens when the path is not
    /// cached.
    /// </summary>
    private void _removeEffectFromCache(string path)
    {
        GameObject handle = null;
        if (_effList.ContainsKey(path))
        {
            handle = _effList[path];
            _effList.Remove(path);
        }
        if (handle)
        {
            UnityEngine.Object.Destroy(handle.gameObject);
        }
    }

    public void RefreshStateByCarState()
    {
        // The icon is reloaded first, then the hold effect is cleared and the car state is mapped
        // to an IconVType.
        SetCarIcon();
        HoldingEffect = false;
        if (this.Car != null)
        {
            switch (this.Car.CarState)
            {
                // Racing shows a ghost icon with the racing tag, ShopPak and Package show their
                // egg, and Standby or any other state shows Normal.
                case eCarState.Racing:
                    IconVType = IconVTypeEnum.GhostIconWithRacingTag;
                    break;
                case eCarState.ShopPak:
                    IconVType = IconVTypeEnum.ShopPackState;
                    break;
                case eCarState.Package:
                    IconVType = IconVTypeEnum.PackageState;
                    break;
                default:
                    IconVType = IconVTypeEnum.Normal;
                    break;
            }
            // Universal cars get the superidle effect unless they show a package. In every other
            // case the effect is removed, including when the slot has no car.
            if (this.Car.InfoType == CarLevelInfoItemType.Universal && ((IconVType != IconVTypeEnum.PackageState) && (IconVType != IconVTypeEnum.ShopPackState)))
                _addNewEffect("Effect/superidle/superidle");
            else
                _removeEffectFromCache("Effect/superidle/superidle");
        }
        else
        {
            IconVType = IconVTypeEnum.Normal;
            _removeEffectFromCache("Effect/superidle/superidle");
        }

    }

    public void Setup(int index , bool visible = true) {
		// Visibility and index are set before the refresh, which reads the car through the index.
		Visible = visible;
		_index = index;
        _isInit = true;
        RefreshStateByCarState();
    }

 
    private Tweener _carIconTweener;
    private Tweener _levelTexTweener;
    public void SetCarIcon(bool fadeIn = false)
    {
        // The sprite arrives in a load callback. The level text is set only when a sprite arrives,
        // and a missing image path or a failed load clears the icon.
        Car car = Main.Instance.GamePlayer.CarMgr.GetCarByIndex(_index);
        if (car != null && !string.IsNullOrEmpty(car.ParkingCarImg))
        {
            ResourcesLoadBridge.LoadSprite(car.ParkingCarImg, (sp, objs) =>
            {
                if (sp)
                {
                    SetCarIcon(sp, fadeIn);
                    _LevelTex.text = car.Level.ToString();
                }
                else
                {
                    SetCarIcon(null);
                }
            });
        }
        else
        {
            SetCarIcon(null);
        }
    }

    public Rect GetCarIconRect()
    {
        if(_carIconRT)
        {
            return _carIconRT.rect;
        }
        return Rect.zero;
    }

    public void SetCarIcon(Sprite carIcon , bool fadeIn = false)
    {
        if (carIcon)
        {
            _carIcon.sprite = carIcon;
            if (fadeIn == true)
            {
                // A fade-in starts from alpha 0 and tweens to 1 over 0.25 s; otherwise alpha is
                // set to 1 at once.
                _carIcon.color = new Color(1, 1, 1, 0);
                _carIcon.DOColor(new Color(1, 1, 1, 1), 0.25f);
            }
            else
            {
                _carIcon.color = new Color(1, 1, 1, 1);
            }
            if (!_carIcon.gameObject.activeSelf)
            {
                _carIcon.gameObject.SetActive(true);
            }
        }
        else
        {
            // With no sprite the icon object is deactivated, so the enabled flag that IconVType
            // sets has no visible effect until a sprite is set.
            _carIcon.sprite = null;
            if (_carIcon.gameObject.activeSelf)
            {
                _carIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 点击礼物盒
    /// </summary>
    public void OpenGiftBox()
    {
        // Only Package and ShopPak cars react. A Universal package uses its own open effect.
        if (Car == null)
        {
            return;
        }
        if (Car.CarState == eCarState.Package)
        {
            string assetpath = Car.InfoType == CarLevelInfoItemType.Universal ? "Objects/Gifts/AirdropGiftbox/GiftBoxOpenSp" : "Objects/Gifts/AirdropGiftbox/GiftBoxOpen";
            Main.Instance.PlayEffect(assetpath, (prefab) =>
            {
                if (prefab)
                {
                    // Once the effect loads, the icon is hidden and the car goes to Standby at
                    // once. The slot is refreshed only when the effect dispatches its event, and
                    // not at all if the effect has no EffectHandle.
                    IconVType=IconVTypeEnum.HiddenIcon;
                    Car.CarState = eCarState.Standby;
                    prefab.transform.SetParent(Main.Instance.EffectLayer, false);
                    prefab.transform.position = this.transform.position;
                    var eff = prefab.GetComponent<EffectHandle>();
                    if (eff)
                    {
                        eff.OnAnimDispatchCEvt += () =>
                        {
                            RefreshStateByCarState();
                        };
                    }
                }
            });
        }
        else if (Car.CarState == eCarState.ShopPak)
        {
            // Shop packs use one open effect for every car type and otherwise follow the same flow
            // as a plain package.
            Main.Instance.PlayEffect("Objects/Gifts/AirdropGiftboxShop/GiftBoxOpen", (prefab) =>
            {
                if (prefab)
                {
                    IconVType = IconVTypeEnum.HiddenIcon;
                    Car.CarState = eCarState.Standby;
                    prefab.transform.SetParent(Main.Instance.EffectLayer, false);
                    prefab.transform.position = this.transform.position;
                    var eff = prefab.GetComponent<EffectHandle>();
                    if (eff)
                    {
                        eff.OnAnimDispatchCEvt += () => {
                            RefreshStateByCarState();
                        };
                    }
                }
            });
        }
    }
}
