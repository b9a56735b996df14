/*
 * Shows the offline-earnings popup. CreateCollectNotifyView queues the creation in
 * QueueActionManager, so the popup waits its turn behind other queued actions. It then loads the
 * prefab, parents it and calls Setup with the amount and the button callbacks. Awake finds the
 * child widgets by fixed paths. OnEnable subscribes to language changes and dims the screen once a
 * MaskUIManager exists, and OnDisable undoes both.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

///<summary>
///离线收益
///</summary>
public class CollectNotifyView : MonoBehaviour
{
	private bool _isInit;

	Button _background;
	Button _closeBtn;
	public Button _rewarBtn;

	Text _rewardText;

	Image _collectedImg;
	Image _adImg;

	public Action _onClose;
	private Action _onReward;

	public static void CreateCollectNotifyView(Transform parent, long money,Action<CollectNotifyView> closeAction = null, Action<CollectNotifyView> rewardAction = null)
	{
		QueueActionManager.AddAction("CollectNotifyView", () =>
		{
			Framework.ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().CollectNotifyViewAssetPath, (prefab, objs) =>
			{
				if (prefab)
				{
					prefab.transform.SetParent(parent, false);
					var view = prefab.GetComponent<CollectNotifyView>();
					if (!view)
					{
						view = prefab.gameObject.AddComponent<CollectNotifyView>();
					}
					// Without a caller handler, closing or rewarding destroys the popup and
					// advances the queue. A caller that supplies a handler must do both itself, or
					// the queue stalls.
					view.Setup(money, () => {
                        if (closeAction != null)
                        {
                            closeAction(view);
                        }
                        else
                        {
                            Destroy(view.gameObject);
                            QueueActionManager.Next();
                        }
                       
                    }, () => {
                        if (rewardAction != null)
                        {
                            rewardAction(view);
                        }
                        else
                        {
                            Destroy(view.gameObject);
                            QueueActionManager.Next();
                        }
                       
                    });
				}

			});
		});

		
	}

	void Awake()
	{
		// These child paths must exist in the prefab; a missing one makes Find return null and the
		// GetComponent call throw.
		_background = transform.Find("BackGround").GetComponent<Button>();
		_closeBtn = transform.Find("Close").GetComponent<Button>();

		_rewarBtn = transform.Find("rewardButton").GetComponent<Button>();

		_rewardText = transform.Find("Content/Text").GetComponent<Text>();
		_collectedImg = transform.Find("Collected").GetComponent<Image>();
		_adImg = transform.Find("rewardButton/playImg").GetComponent<Image>();
	}

	void OnEnable()
	{
		Main.Instance.GamePlayer.OnLanguageTagChanged += _onLanguageChanged;

		// Waits until MaskUIManager exists before enabling the mask, because OnEnable may run
		// before it is created.
		DelayActionManager.Instance.AddDelayAction(new DelayForCondition(() => MaskUIManager.HasInstance, () =>
		{
			MaskUIManager.Instance.EnableMask(0.5f);
		}));
	}
	void OnDisable()
	{
		Main.Instance.GamePlayer.OnLanguageTagChanged -= _onLanguageChanged;
		if (MaskUIManager.HasInstance)
		{
			MaskUIManager.Instance.DisableMask(0.5f);
		}
	}

	public void Setup(long money , Action OnClose, Action OnRewardAction)
	{
		this._onClose = OnClose;
		this._onReward = OnRewardAction;
		// Listeners are added on every call, so calling Setup twice makes each button fire its
		// callback twice.
		_closeBtn.onClick.AddListener(_closeFunc);
		_rewarBtn.onClick.AddListener(_onRewardClick);
		_rewardText.text = MoneyUnit.MoneyToStr(money);
		// Sets the localized "collected" image right away, and again on every language change.
		_onLanguageChanged();

		_isInit = true;
	}

	private void _onLanguageChanged()
	{
		CommonFunction.Instance.ImageChangeSprite("collected" , _collectedImg);
	}


	public void _closeFunc()
	{
        // Plays the click sound before the close callback. The reward button plays none.
        Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
        if (_onClose != null)
        {
            _onClose();
        }
	}


	private void _onRewardClick()
	{
		if (_onReward != null)
		{
			_onReward();
		}
	}
}
