/*
 * Shows a level-up reward popup. The static factory queues the popup, loads its prefab, parents it
 * and calls Setup. Setup wires the close button and spawns one reward item per positive reward,
 * with staggered animation delays. Enabling the view raises the shared mask and plays a sound, and
 * disabling lowers the mask and unhooks the language handler. Closing destroys the view, runs the
 * caller's callback, then calls QueueActionManager.Next so the next queued action can run.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class LevelUpView : MonoBehaviour
{
	private bool _isInit = false;
	private Button _CloseBtn;
	private Transform _content;
	private Image _levelUpImg;

	public Action CloseAction
	{
		set;
		get;
	}

	public static void CreateLevelUpView(Transform parent, int addParkingSpace, int addDriveCarNum, int money, Action closeAction = null)
	{
        // The popup is queued under "LevelUpView" rather than built at once; the wrapped
        // CloseAction advances the queue when it runs.
        QueueActionManager.AddAction("LevelUpView", () => {
            ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().LevelUpViewAssetPath, (GameObject prefab, object[] objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(parent, false);
                    LevelUpView view = prefab.GetComponent<LevelUpView>();
                    if (!view)
                    {
                        view = prefab.gameObject.AddComponent<LevelUpView>();
                    }
                    view.Setup(addParkingSpace, addDriveCarNum, money);
                    // Assigned after Setup, but Setup's click listener reads CloseAction only at
                    // click time, so this wrapper is what runs on close.
                    view.CloseAction = () =>
                    {
                        if (closeAction != null)
                            closeAction();
                        QueueActionManager.Next();
                    };
                }
            });
        });

	}

	void Awake()
	{
		_CloseBtn = transform.Find("closeButton").GetComponent<Button>();
		_content = transform.Find("backIcon/Content");
	}

	private void _createAwardItem(int type, float delaySec)
	{
		// type is 1-based (Setup passes 1 for parking space, 2 for drive cars, 3 for money), hence
		// the type - 1 index into RewardItemAssetPaths.
		string assetPath = Main.Instance.ConfigMgr.GetConfig<GameInfo>().RewardItemAssetPaths[type - 1];
		ResourcesLoadBridge.LoadPrefab(assetPath, (GameObject prefab, object[] objs) =>
		{
			if (prefab)
			{
				prefab.transform.SetParent(_content, false);
				AnimtorDelayHandler handler = prefab.GetComponent<AnimtorDelayHandler>();
				if (handler)
				{
					handler.DelaySeconds = delaySec;
				}
			}
		});
	}

	/// <summary>
	/// Same as the overload above, plus it writes the formatted money amount into the item's
	/// Icon/Text label.
	/// </summary>
	private void _createAwardItem(int type, float delaySec, long money)
	{
		string assetPath = Main.Instance.ConfigMgr.GetConfig<GameInfo>().RewardItemAssetPaths[type - 1];
		ResourcesLoadBridge.LoadPrefab(assetPath, (GameObject prefab, object[] objs) =>
		{
			if (prefab)
			{
				prefab.transform.SetParent(_content, false);
				AnimtorDelayHandler handler = prefab.GetComponent<AnimtorDelayHandler>();
				if (handler)
				{
					handler.DelaySeconds = delaySec;
					Text text = prefab.transform.Find("Icon/Text").GetComponent<Text>();
					text.text = MoneyUnit.MoneyToStr(money);
				}
			}
		});
	}

    void OnEnable()
    {
        Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;

        // The mask is raised only once MaskUIManager exists; the condition is re-checked by the
        // delay manager until true.
        DelayActionManager.Instance.AddDelayAction(new DelayForCondition(() => MaskUIManager.HasInstance, () => {
            MaskUIManager.Instance.EnableMask(0.5f, null);
        }));
        DelayActionManager.Instance.AddDelayAction(new DelayBySeconds(0.25f, () => {
            AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
        }));
    }

    void OnDisable()
    {
        Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;

        if (MaskUIManager.HasInstance) {
            MaskUIManager.Instance.DisableMask(0.5f, null);
        }
    }

	public void Setup(int addParkingSpace, int addDriveCarNum, int money)
	{
		_CloseBtn.onClick.AddListener(() => {
			// Unity defers Destroy to the end of the frame, so the sound and CloseAction below
			// still run.
			GameObject.Destroy(gameObject);
			AudioBridge.Play (AudioAssetInfo.GetLoadPathFromIndex (0));
			if (CloseAction != null)
				CloseAction();
		});

		// Each shown item waits 0.25s longer than the previous one; e.g. with no parking space, 3
		// cars and 500 money, the car item gets 0.25s and the money item 0.5s.
		float delaySec = 0.25f;
		if (addParkingSpace > 0) {
			_createAwardItem (1, delaySec);
			delaySec += 0.25f;
		}

		if (addDriveCarNum > 0) {
			_createAwardItem (2, delaySec);
			delaySec += 0.25f;
		}
			
		if (money > 0) {
			_createAwardItem (3, delaySec, money);
		}

		ResourcesLoadBridge.LoadPrefab("Effect/CommonTitleBg/CommonTitleBg",(GameObject prefab, object[] objs) => {
			if(prefab)
			{
				prefab.transform.SetParent(transform, false);
				// _levelUpImg is only known once the title prefab loads, so the language sprite is
				// applied here as well as on later language changes.
				_levelUpImg = prefab.transform.Find ("bg/levelbg").GetComponent<Image> ();
				_onLanguageChanged ();
			}
		});
		_isInit = true;
	}

	private void _onLanguageChanged()
	{
		CommonFunction.Instance.ImageChangeSprite ("level-up", _levelUpImg);
	}
		
}
