/*
 * Main-screen shop shortcut: a quick-buy button for one computed car level, and a button that
 * opens the full shop window. Purchases from either button go through Main.Instance.GameCarShop
 * and then refresh the shop data and this button.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class ShopComponent : MonoBehaviour {
	public Button QuickBuyBtn;
	public Text QuickBuyBtnText;
	public Button ShopMenuBtn;
	public Image image;
	public Image FreeBuyIcon;

	private ShopItemViewInfo _currentInfo;

	private void OnEnable() {
		QuickBuyBtn.onClick.AddListener(_onBuyBtnClick);
		ShopMenuBtn.onClick.AddListener(_onShopMenuBtnClick);
	}

	private void OnDisable() {
		QuickBuyBtn.onClick.RemoveListener(_onBuyBtnClick);
		ShopMenuBtn.onClick.RemoveListener(_onShopMenuBtnClick);
	}

	private void _onBuyBtnClick() {
		// The info is recomputed first so the price charged matches the current MaxCarLevel.
		_updateShopItemViewInfo();
		Main.Instance.GameCarShop.BuyCar(_currentInfo.id, _currentInfo.Price);
		Main.Instance.GameCarShop.UpdateShopData();
		Main.Instance.GamingUIView.ShopGroup.UpdateMainShopButton();
	}

	private void _updateShopItemViewInfo() {
		// The quick-buy level is nine below MaxCarLevel, with a floor of 1. MaxCarLevel 15 gives
		// level 6 and InfoList index 5, while MaxCarLevel 4 gives level 1 and index 0.
		int level = Main.Instance.GamePlayer.MaxCarLevel - 9 < 1 ? 1 : Main.Instance.GamePlayer.MaxCarLevel - 9;
		int idx = level - 1;
		_currentInfo = Main.Instance.GameCarShop.InfoList[idx];
	}


	public void UpdateMainShopButton() {
		_updateShopItemViewInfo();
		QuickBuyBtnText.text = MoneyUnit.MoneyToStr(_currentInfo.Price);
		ResourcesLoadBridge.LoadSprite(_currentInfo.IconPath, (sp, objs) => {
			if (sp) {
				image.sprite = sp;
			}
		});
	}

	private void _onShopMenuBtnClick() {
		Main.Instance.GameCarShop.UpdateShopData();
		ShopWindowView.CreateShopWindow(Main.Instance.TopCanvas.transform, Main.Instance.GamePlayer.Money, (id, p) => {
			Main.Instance.GameCarShop.BuyCar(id, p);
			Main.Instance.GameCarShop.UpdateShopData();
			Main.Instance.GamingUIView.ShopWindow.ShopUpdate();
			Main.Instance.GamingUIView.ShopGroup.UpdateMainShopButton();
		});
	}
}
