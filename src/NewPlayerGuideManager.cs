/*
 * Runs a four-step new-player tutorial. NewGuideView supplies two focus rectangles, and the
 * manager is a singleton component on the same object that covers it with a transparent Image
 * which catches raycasts. Each step adds a QueueAction that loads a hand-effect prefab, places it
 * on a game UI element and sets both rectangles. Update polls the current step's check each frame.
 * Once the effect exists and the step's game condition holds, the check destroys the effect,
 * advances NewPlayerStep, calls QueueActionManager.Next and schedules the next step. After step
 * four the step becomes -1 and Dispose destroys the object, which fires OnGuideMgrDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导显示
/// </summary>
public class NewGuideView : MonoBehaviour {
    /// <summary>
    /// 聚焦显示的RectTransform0
    /// </summary>
    private RectTransform _focusRect0;

    /// <summary>
    /// 聚焦显示的RectTransform1
    /// </summary>
    private RectTransform _focusRect1;

    /// <summary>
    /// 聚焦显示的RectTransform0
    /// </summary>
    public RectTransform FocusRect0 {
        get {
            return _focusRect0;
        }
    }
    /// <summary>
    /// 聚焦显示的RectTransform1
    /// </summary>
    public RectTransform FocusRect1 {
        get {
            return _focusRect1;
        }
    }

    /// <summary>
    /// 非静态构造函数
    /// </summary>
    private void Awake() {
        // Both children must exist: Find returns null for a missing name, and GetComponent on that
        // null throws a NullReferenceException.
        _focusRect0 = transform.Find("controlTarget01").GetComponent<RectTransform>();
        _focusRect1 = transform.Find("controlTarget02").GetComponent<RectTransform>();
    }
}

/// <summary>
/// 新手引导管理器
/// </summary>
public class NewPlayerGuideManager : MonoBehaviour {
    /// <summary>
    /// Set by CreateInstance or Awake and cleared by Dispose; HasInstance reads it.
    /// </summary>
    private static NewPlayerGuideManager _instance;
    
    /// <summary>
    /// Steps 1 to 4 drive Setup and Update; -1 marks the end, and any value outside 1 to 4 makes
    /// both do nothing.
    /// </summary>
    public int NewPlayerStep = 1;

    /// <summary>
    /// Invoked once from OnDestroy and then cleared.
    /// </summary>
    public System.Action OnGuideMgrDestroy;

    private NewGuideView _view;
    /// <summary>
    /// True only after the current step's effect has loaded and the rectangles are placed; the
    /// checks ignore game state until then, so a step cannot finish before its hint appears.
    /// </summary>
    private bool _isCreated = false;

    /// <summary>
    /// The loaded hand effect for the current step; a step loads a new one only while this is
    /// empty, and each check destroys and clears it.
    /// </summary>
    private GameObject _novHandCache;

    public static NewPlayerGuideManager Instance {
        get {
            return _instance;
        }
    }

    public static bool HasInstance {
        get {
            return _instance != null;
        }
    }

    /// <summary>
    /// 创建实例
    /// </summary>
    public static NewPlayerGuideManager CreateInstance(NewGuideView view, int step = 1) {
        // Only the first call builds the manager; later calls return the existing instance and
        // ignore view and step.
        if (!_instance) {
            _instance = view.GetComponent<NewPlayerGuideManager>();
            if (!_instance) {
                _instance = view.gameObject.AddComponent<NewPlayerGuideManager>();
            }
            _instance.Setup(view, step);
        }
        return _instance;
    }

    public static void Dispose() {
        if (_instance != null) {
            // Destroys the whole object, view included; OnDestroy and its callback follow when
            // Unity processes the destroy.
            GameObject.Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    private void Awake() {
        if (!_instance) {
            _instance = this;
        }
        else if (_instance != this) {
            // A second manager removes only its own component, not the shared object.
            Destroy(this);
        }
        Image image = GetComponent<Image>();
        if (image == null) {
            image = gameObject.AddComponent<Image>();
        }
        if (image) {
            image.sprite = null;
            // Fully transparent with raycastTarget on, so the overlay draws nothing but still
            // receives pointer raycasts.
            image.color = new Color(0f, 0f, 0f, 0f);
            image.raycastTarget = true;
        }
    }

    private void OnDestroy() {
        if (OnGuideMgrDestroy != null) {
            OnGuideMgrDestroy();
            OnGuideMgrDestroy = null;
        }
    }

    /// <summary>
    /// 设置
    /// </summary>
    /// <param name="view"></param>
    /// <param name="step"></param>
    public void Setup(NewGuideView view, int step) {
        _view = view;
        NewPlayerStep = step;
        // The step's start is deferred by one frame.
        DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() => {
            switch (NewPlayerStep) {
                case 1: {
                    FirstStep();
                }
                break;
                case 2: {
                    SecondStep();
                }
                break;
                case 3: {
                    ThirdStep();
                }
                break;
                case 4: {
                    FourthStep();
                }
                break;
                default:
                break;
            }
        }));
    }

    /// <summary>
    /// Step one points the hand at the first child of ShopGroup, and both rectangles share one
    /// area.
    /// </summary>
    private void FirstStep() {
        Debug.Log("第一步");
        QueueActionManager.AddAction(new QueueAction("NewPlayerGuide_step_01", () => {
            if (!_novHandCache) {
                Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().NoviceguidanceEffectAssetPath, (prefab, objs) => {
                    if (prefab) {
                        _novHandCache = prefab;
                        _novHandCache.transform.SetParent(Main.Instance.EffectLayer, false);
                        _novHandCache.transform.SetAsLastSibling();
                        _novHandCache.transform.position = Main.Instance.GamingUIView.ShopGroup.transform.GetChild(0).transform.position;
                        _view.FocusRect0.anchoredPosition = new Vector2(-99f, -557f);
                        _view.FocusRect0.sizeDelta = new Vector2(288f, 128f);
                        _view.FocusRect1.anchoredPosition = new Vector2(-99f, -557f);
                        _view.FocusRect1.sizeDelta = new Vector2(288f, 128f);
                        _isCreated = true;
                    }
                });
            }
        }));
    }

    private void FirstStepCheck() {
        if (_isCreated) {
            // Step one completes once the player has exactly two standby cars.
            if (Main.Instance.GamePlayer.StandByCarNum == 2) {
                Destroy(_novHandCache);
                _novHandCache = null;
                NewPlayerStep = 2;
                _isCreated = false;
                // The queue is released before step two is added one frame later.
                QueueActionManager.Next();
                DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() => {
                    SecondStep();
                }));
            }
        }
    }

    private void SecondStep() {
        Debug.Log("第二步");
        QueueActionManager.AddAction(new QueueAction("NewPlayerGuide_step_02", () => {
            if (!_novHandCache) {
                Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().NoviceguidanceEffectAssetPath, (prefab, objs) => {
                    if (prefab) {
                        _novHandCache = prefab;
                        _novHandCache.transform.SetParent(Main.Instance.EffectLayer, false);
                        _novHandCache.transform.SetAsLastSibling();
                        // Step two points the hand at a fixed child path inside CarGrid and plays
                        // the "Noviceguidance02" animation.
                        _novHandCache.transform.position = Main.Instance.GamingUIView.CarGrid.transform.GetChild(1).GetChild(0).GetChild(1).transform.position;
                        _novHandCache.GetComponent<Animator>().Play("Noviceguidance02");
                        _view.FocusRect0.anchoredPosition = new Vector2(5f, 448f);
                        _view.FocusRect0.sizeDelta = new Vector2(581f, 159f);
                        _view.FocusRect1.anchoredPosition = new Vector2(5f, 448f);
                        _view.FocusRect1.sizeDelta = new Vector2(581f, 159f);
                        _isCreated = true;
                    }
                });
            }
        }));
    }

    private void SecondStepCheck() {
        if (_isCreated) {
            // Step two completes when the highest car level reaches 2.
            if (Main.Instance.GamePlayer.MaxCarLevel == 2) {
                // If index 0 of AllCars is empty, the car at index 1 is moved there one frame
                // later and grid item 0 refreshes its display.
                if (Main.Instance.GamePlayer.CarMgr.AllCars[0] == null) {
                    DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() => {
                        Main.Instance.GamePlayer.MoveCar(Main.Instance.GamePlayer.CarMgr.AllCars[1], 0);
                        CarGridItemView item = Main.Instance.GamingUIView.CarGrid.GetItemViewByIndex(0);
                        if (item) {
                            item.RefreshStateByCarState();
                        }
                    }));
                }
                Destroy(_novHandCache);
                _novHandCache = null;
                NewPlayerStep = 3;
                _isCreated = false;
                QueueActionManager.Next();
                // Step three starts one second later instead of the next frame.
                DelayActionManager.Instance.AddDelayAction(new DelayBySeconds(1f, () => {
                    ThirdStep();
                }));
            }
        }
    }

    private void ThirdStep() {
        Debug.Log("第三步");
        QueueActionManager.AddAction(new QueueAction("NewPlayerGuide_step_03", () => {
            if (!_novHandCache) {
                Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().NoviceguidanceEffectAssetPath, (prefab, objs) => {
                    if (prefab) {
                        _novHandCache = prefab;
                        _novHandCache.transform.SetParent(Main.Instance.EffectLayer, false);
                        _novHandCache.transform.SetAsLastSibling();
                        _novHandCache.transform.position = Main.Instance.GamingUIView.CarGrid.transform.GetChild(1).GetChild(0).GetChild(0).transform.position;
                        _novHandCache.GetComponent<Animator>().Play("Noviceguidance03");
                        // Unlike the other steps, step three uses two separate areas: one for the
                        // car and a tall one elsewhere on screen.
                        _view.FocusRect0.anchoredPosition = new Vector2(-145f, 435f);
                        _view.FocusRect0.sizeDelta = new Vector2(240f, 162f);
                        _view.FocusRect1.anchoredPosition = new Vector2(-466f, -133f);
                        _view.FocusRect1.sizeDelta = new Vector2(361f, 861f);
                        _isCreated = true;
                    }
                });
            }
        }));
    }

    private void ThirdStepCheck() {
        if (_isCreated) {
            // Step three completes when exactly one car is racing.
            if (Main.Instance.GamePlayer.CarMgr.RacingCars.Count == 1) {
                Destroy(_novHandCache);
                _novHandCache = null;
                NewPlayerStep = 4;
                _isCreated = false;
                QueueActionManager.Next();
                DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() => {
                    FourthStep();
                }));
            }
        }
    }

    /// <summary>
    /// Public, and also reached from Setup with step 4. The rectangles are zeroed first so nothing
    /// is focused during the wait.
    /// </summary>
    public void FourthStep() {
        _view.FocusRect0.anchoredPosition = Vector2.zero;
        _view.FocusRect0.sizeDelta = Vector2.zero;
        _view.FocusRect1.anchoredPosition = Vector2.zero;
        _view.FocusRect1.sizeDelta = Vector2.zero;
        CarLevelInfoItem data = Main.Instance.ConfigMgr.GetConfig<CarLevelInfo>().GetCarDataByLevel(Main.Instance.GamePlayer.MaxCarLevel);
        // The wait is 60% of one lap time at the top car level's base speed; for example, a lap
        // length of 100 and a baseSpeed of 50 give 100 / 50 * 0.6 = 1.2 seconds.
        float delay = CourtManager.LapLength / data.baseSpeed * 0.6f;
        Debug.Log("第四步 > 延迟时间 = " + delay + " (秒)");
        DelayActionManager.Instance.AddDelayAction(new DelayBySeconds(delay, () => {
            QueueActionManager.AddAction(new QueueAction("NewPlayerGuide_step_04", () => {
                if (!_novHandCache) {
                    Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().NoviceguidanceEffectAssetPath, (prefab, objs) => {
                        if (prefab) {
                            _novHandCache = prefab;
                            _novHandCache.transform.SetParent(Main.Instance.EffectLayer, false);
                            _novHandCache.transform.SetAsLastSibling();
                            _novHandCache.transform.position = Main.Instance.GamingUIView.CarGrid.transform.GetChild(1).GetChild(0).GetChild(0).transform.position;
                            _novHandCache.GetComponent<Animator>().Play("Noviceguidance01");
                            _view.FocusRect0.anchoredPosition = new Vector2(-145f, 435f);
                            _view.FocusRect0.sizeDelta = new Vector2(240f, 162f);
                            _view.FocusRect1.anchoredPosition = new Vector2(-145f, 435f);
                            _view.FocusRect1.sizeDelta = new Vector2(240f, 162f);
                            _isCreated = true;
                        }
                    });
                }
            }));
        }));
    }

    private void FourthStepCheck() {
        if (_isCreated) {
            // Step four completes when the car at index 0 is back in the Standby state.
            if (Main.Instance.GamePlayer.CarMgr.AllCars[0].CarState == eCarState.Standby) {
                Destroy(_novHandCache);
                _novHandCache = null;
                // Setting -1 stops Update from polling again before the object is destroyed.
                NewPlayerStep = -1;
                _isCreated = false;
                QueueActionManager.Next();
                Debug.Log("引导结束");
                Dispose();
            }
        }
    }

    /// <summary>
    /// 帧调用
    /// </summary>
    private void Update() {
        // Only the current step's check runs each frame.
        switch (NewPlayerStep) {
            case 1: {
                FirstStepCheck();
                break;
            }
            case 2: {
                SecondStepCheck();
                break;
            }
            case 3: {
                ThirdStepCheck();
                break;
            }
            case 4: {
                FourthStepCheck();
                break;
            }
            default:
            break;
        }
    }
}
