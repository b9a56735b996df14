/*
 * Shows a popup for a newly reached car level. The static factory adds the popup to
 * QueueActionManager's queue under "NewCarshowUI", loads the prefab path set in GameInfo, parents
 * it and calls Setup with the level. Setup wires the close button, loads the car sprite and level
 * text, and adds a shared title prefab whose image follows the current language. OnEnable and
 * OnDisable turn a screen mask on and off and subscribe to language changes. Closing destroys the
 * object, then runs the caller's callback and advances the queue.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// 介绍新车的界面
/// </summary>
public class NewCarshowUIView : MonoBehaviour {
    /// <summary>
    /// 停放的车图标图片
    /// </summary>
    private Image carImage;

    /// <summary>
    /// 关闭按钮
    /// </summary>
    private Button closeBtn;

    /// <summary>
    /// 显示车辆等级
    /// </summary>
    private Text lv;

    private UnityEngine.UI.Image _titleImage;
    /// <summary>
    /// Set only after the title prefab in Setup has loaded; it is the "bg/levelbg" image inside
    /// that prefab.
    /// </summary>
    private UnityEngine.UI.Image _levelUpImage;

    /// <summary>
    /// 创建新车的介绍界面
    /// </summary>
    /// <param name="parent">父级</param>
    /// <param name="level">车辆等级</param>
    public static void CreateNewCarshowUI(Transform parent, int level, System.Action OnCloseWindow = null) {
        // The queue moves on only when the close callback below calls QueueActionManager.Next, so
        // later queued actions wait until this window is closed.
        QueueActionManager.AddAction("NewCarshowUI", () => {
            Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().NewCarShowAssetPath, (prefab, objs) => {
                if (prefab) {
                    prefab.transform.SetParent(parent, false);
                    NewCarshowUIView view = prefab.GetComponent<NewCarshowUIView>();
                    // If the prefab has no view component, one is added; Setup depends on Awake
                    // having found the child objects first.
                    if (!view) {
                        view = prefab.gameObject.AddComponent<NewCarshowUIView>();
                    }
                    // On close, the caller's callback runs before the queue advances.
                    view.Setup(level, () => {
                        if (OnCloseWindow != null) {
                            OnCloseWindow();
                        }
                        QueueActionManager.Next();
                    });
                }
            });
        });
    }

    private void Awake() {
        //得到对象
        carImage = transform.Find("newCarImage").GetComponent<Image>();
        closeBtn = transform.Find("closeButton").GetComponent<Button>();
        // The level label is a child of newCarImage and starts empty, so no stale number shows
        // before the sprite arrives.
        lv = transform.Find("newCarImage/levelLabel").GetComponent<Text>();
        lv.text = string.Empty;
    }

    public void Setup(int level, System.Action OnCloseWindow = null) {
        //添加关闭按钮的监听事件
        closeBtn.onClick.AddListener(() => {
            //点击后删除对象
            GameObject.Destroy(gameObject);
            //播放点击音效
            Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
            // Destroy is deferred to the end of the frame, so the callback still runs on this
            // object.
            if (OnCloseWindow != null) {
                OnCloseWindow();
            }
        });
        CarLevelInfoItem data = CarManager.GetDataByLevel(level);
        // The level text is set in the same callback as the sprite, so picture and number appear
        // together.
        Framework.ResourcesLoadBridge.LoadSprite(data.parkingCarImg, (sp, o) => {
            carImage.sprite = sp;
            lv.text = level.ToString();
        });
        
        Framework.ResourcesLoadBridge.LoadPrefab("Effect/CommonTitleBg/CommonTitleBg", (prefab, objs) => {
            if (prefab) {
                prefab.transform.SetParent(transform, false);
                _levelUpImage = prefab.transform.Find("bg/levelbg").GetComponent<Image>();
                // Called right after the lookup so the title image matches the current language at
                // once.
                _onLanguageChanged();
            }
        });
    }

    private void OnEnable() {
        Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;
        // Waits until MaskUIManager exists before enabling the mask, with 0.5f passed as the first
        // argument.
        DelayActionManager.Instance.AddDelayAction(new DelayForCondition(() => MaskUIManager.HasInstance, () => {
            MaskUIManager.Instance.EnableMask(0.5f, null);
        }));
        // Plays sound index 2 a quarter second after the popup is enabled.
        DelayActionManager.Instance.AddDelayAction(new DelayBySeconds(0.25f, () => {
            Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
        }));
    }

    private void OnDisable() {
        // Mirrors the subscription in OnEnable so a disabled or destroyed view stops reacting to
        // language changes.
        Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;
        if (MaskUIManager.HasInstance)
            MaskUIManager.Instance.DisableMask(0.5f, null);
    }

    private void _onLanguageChanged() {
        // Sets the sprite keyed "new-level" for the current language on the title image.
        CommonFunction.Instance.ImageChangeSprite("new-level", _levelUpImage);
    }
}
