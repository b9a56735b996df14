/*
 * One row of the shop window. Create loads the row prefab, adds the view to the caller's list and
 * calls Setup once the icon sprite has loaded. Setup, and later SetState, choose a normal, locked
 * or too-expensive look from the player's MaxCarLevel and money. The buy button hands the item's
 * id and price to the caller's callback. The free button, shown through isShowFreeButton, grants
 * the item through GiftManager, after a rewarded ad when an SDKManager exists.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindowItemView : MonoBehaviour {
	public enum ShopWindowItemViewState {
		Normal,
		Locked,
		NomoreMenoyToBuy
	}

	private Image _background;
	private Image _icon;
	private Text _priceLabel;
	private Button _buyButton;
	private Image _buyButtonImg;
	private Image _dna;
	private Image _lockButton;
	private Image _lockSpore;
	public Button _freeButton;
    public Image _freeImg;
	private Text _unlockLevelTex;
	private Text _LevelTex;

	private ShopWindowItemViewState _state;
	private ShopItemViewInfo _info;
	private System.Action<int, long> _OnBuyCallBack;
	private bool _isInit;
	private bool m_isShowFreeButton;


	enum Unit {
		none = 1,
		K,
		M,
		B,
		O,
	}

	Unit moneyUnit = Unit.none;

	public static void Create(Transform parent, ShopItemViewInfo info, System.Action<int, long> OnBuyCallBack,
            List<ShopWindowItemView> shopList) {
		ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().ShopItemAssetPath, (prefab, objs) => {
			if (prefab) {
				prefab.transform.SetParent(parent, false);
				var itemView = prefab.GetComponent<ShopWindowItemView>();
				if (!itemView) {
					itemView = prefab.gameObject.AddComponent<ShopWindowItemView>();
				}
				// The view joins shopList before its sprite loads, and Setup runs only if the
				// sprite loads, so a listed view can still have no _info.
				shopList.Add(itemView);
				ResourcesLoadBridge.LoadSprite(info.IconPath, (sp, others) => {
					if(sp){
                      itemView.Setup(info, sp, OnBuyCallBack);
						}
				});
			}
		});
	}

	private void Awake() {
		_background = transform.Find("BG").GetComponent<Image>();
		_icon = transform.Find("IconRect/icon").GetComponent<Image>();
		_priceLabel = transform.Find("BuyBtn/Label").GetComponent<Text>();
		_buyButton = transform.Find("BuyBtn").GetComponent<Button>();
		_buyButtonImg = transform.Find("BuyBtn").GetComponent<Image>();
		_freeButton = transform.Find("FreeBtn").GetComponent<Button>();
        _freeImg = transform.Find("FreeBtn/Label").GetComponent<Image>();
		_dna = transform.Find("BuyBtn/Dna").GetComponent<Image>();
		_lockButton = transform.Find("LockBtn").GetComponent<Image>();
		_lockSpore = transform.Find("LockBtn/spore").GetComponent<Image>();
		_unlockLevelTex = transform.Find("LockBtn/UnlockLevelTex").GetComponent<Text>();
		_LevelTex = transform.Find("IconRect/LevelTex").GetComponent<Text>();
		// The free button starts hidden and appears only through isShowFreeButton.
		_freeButton.gameObject.SetActive(false);
	}

	public int OpenLevel {
		get { return _info.openLevel; }
	}

	public void Setup(ShopItemViewInfo info, Sprite icon, Action<int, long> OnBuyCallBack) {
		_icon.sprite = icon;
		_info = info;
		_OnBuyCallBack = OnBuyCallBack;
		_priceLabel.text = MoneyUnit.MoneyToStr(info.Price);
		_buyButton.onClick.AddListener(_buybtnOnClick);
        _freeButton.onClick.AddListener(_freebtnOnClick);
		SetState(info);
		_isInit = true;
	}

	private void OnDestroy() {
		_info = null;
		_OnBuyCallBack = null;
		_buyButton.onClick.RemoveAllListeners();
	}

	private void _buybtnOnClick() {
		_OnBuyCallBack(_info.id, _info.Price);
	}


    private void _freebtnOnClick() {
	    // NoMoney opens the no-money dialog, and any other error opens the cultivate-dish one.
	    // When the check passes and an SDKManager exists, the ad must succeed before the item is
	    // granted, and a failed ad only logs. Without an SDKManager the item is granted at once.
	    CarShop.eErrorType eErrorType = Main.Instance.GameCarShop.ConditionCheck(0);
        if (eErrorType != CarShop.eErrorType.None) {
		    string text = eErrorType == CarShop.eErrorType.NoMoney ? "no-money" : "no-more-cultivate-dish";
		    DialogManger.Instance.OpenImageDialog(text);
	    }
	    else {
		    if (SDKManager.HasInstance) {
			    SDKManager.Instance.RequestAd(SDKManager.AdPlaceEnum.FreeBuy, () => {
				    _createGolden();
			    }, () => {
				    Debug.LogWarning("** 广告获取失败");
			    });
		    }
		    else {
			    _createGolden();
		    }
	    }
    }

    private void _createGolden(){
        // A negative place id is treated as no free slot. In that case nothing is granted and the
        // free button stays visible.
        int placeId = Main.Instance.GamePlayer.CarMgr.findPlace();
        if(placeId > -1){
			GiftManager.Instance.CreateGiftByLevel(this._info.id, true);
			this._freeButton.gameObject.SetActive(false);
			Main.Instance.ResetFreeBuy();
		}
		else{
			Debug.Log ("没有空位");
		}
    }

	public bool isShowFreeButton {
		get { return m_isShowFreeButton; }
		set {
			m_isShowFreeButton = value;
			_freeButton.gameObject.SetActive(m_isShowFreeButton);
		}
	}

	public void SetState(ShopItemViewInfo info) {
		_info = info;
		ShopWindowItemViewState state = ShopWindowItemViewState.Normal;
		// Level is checked before money, so a locked item never shows the money state. A Price
		// equal to Money counts as affordable.
		if (Main.Instance.GamePlayer.MaxCarLevel < _info.openLevel) {
			state = ShopWindowItemViewState.Locked;
		}
		else if (_info.Price > Main.Instance.GamePlayer.Money) {
			state = ShopWindowItemViewState.NomoreMenoyToBuy;
		}

		switch (state) {
			// Within Locked, the icon is blackened and its level hidden only when MaxCarLevel is
			// also below the item id. With openLevel 8, id 10 and MaxCarLevel 9, the icon turns
			// black. With MaxCarLevel 12, openLevel 13 and id 10, the icon keeps its earlier
			// color. The button colors are not reset in this state.
			case ShopWindowItemViewState.Locked:
				//解锁状态 等级不够    这是购买按钮的解锁条件
				if (Main.Instance.GamePlayer.MaxCarLevel < _info.id) {
				_icon.color = Color.black;
				_LevelTex.gameObject.SetActive (false);
				}else{ _LevelTex.gameObject.SetActive (true);}
				_buyButton.interactable = false;
				_priceLabel.gameObject.SetActive(false);
				_lockButton.gameObject.SetActive(true);
				//购买条件满足但，金钱不够
				break;
			case ShopWindowItemViewState.NomoreMenoyToBuy:
				_icon.color = Color.white;
				_buyButtonImg.color = new Color(0.6f, 0.6f, 0.6f, 0.7f);
				_dna.color = new Color(0.4f, 0.4f, 0.4f, 0.7f);
				_priceLabel.color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
				_buyButton.interactable = false;
				_priceLabel.gameObject.SetActive(true);
				_lockButton.gameObject.SetActive(false);
				_LevelTex.gameObject.SetActive (true);
				break;
			default:
				_icon.color = Color.white;
				_buyButtonImg.color = Color.white;
				_dna.color = Color.white;
				_priceLabel.color = Color.white;
				_buyButton.interactable = true;
				_priceLabel.gameObject.SetActive(true);
				_lockButton.gameObject.SetActive(false);
				_LevelTex.gameObject.SetActive (true);
				break;
		}
	}

	public void ItemUpdate(ShopItemViewInfo info) {
		// Every change happens inside the sprite callback, so if the icon fails to load, the row
		// keeps its old price, level text and state.
		ResourcesLoadBridge.LoadSprite(info.IconPath, (sp, others) => {
			if (sp) {
				_icon.sprite = sp;
				_priceLabel.text = MoneyUnit.MoneyToStr(info.Price);
				_LevelTex.text = info.id.ToString ();
				SetState(info);
			}
		});
	}

	public void ItemUpdateUnlock(ShopItemViewInfo unlockinfo) {
		ResourcesLoadBridge.LoadSprite(unlockinfo.IconPath, (sp, others) => {
			if (sp) {
				_lockSpore.sprite = sp;
				// The unlock text is set only while the player is below that id and the id is
				// above 5. Otherwise it keeps its previous text.
				if (Main.Instance.GamePlayer.MaxCarLevel < unlockinfo.id && unlockinfo.id > 5) {
					_unlockLevelTex.text = unlockinfo.id.ToString ();
				}
			}
		});
	}
}
