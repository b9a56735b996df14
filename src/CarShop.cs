/*
 * Builds the shop's price list from ShopConfig and handles purchases. init must run before
 * InfoList is first read, because UpdateShopData reads shopConfig. The list is built lazily and
 * then cached, so it must be rebuilt with UpdateShopData after a purchase changes a buy count.
 * BuyCar checks free space and then money, and either creates the car or opens an error dialog.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 汽车商品
/// </summary>
public class CarShop
{
	ShopConfig shopConfig;

	List<ShopItemViewInfo> _InfoList;
	public List<ShopItemViewInfo> InfoList
	{
		get
		{
			if (_InfoList == null)
			{
				UpdateShopData();
			}
			return _InfoList;
		}
	}

	public void UpdateShopData()
	{
		List<ShopItemViewInfo> newList = new List<ShopItemViewInfo>();

		goodsInfo[] goods = shopConfig.GoodsInfos;
		if (goods != null && goods.Length > 0)
		{
			for (int i = 0; i < goods.Length; i++)
			{
				// price
                int BuyCount = Main.Instance.GamePlayer.CarBuyCount[goods[i].carID - 1];
				long price;

				if (BuyCount < 1)
				{
					price = goods[i].price;
				}
				else
				{
					//按照公式算； 
					if (goods[i].carID > 1)
					{
						// The price grows with each purchase. For example, a base price of 1000
						// bought 3 times costs 1000 × 1.175³ ≈ 1622 (truncated), while car 1 uses
						// 1.07 instead, giving ≈ 1225.
						price = (long)(goods[i].price * Mathf.Pow(1.175f , BuyCount));//按照指数递增
					}
					else
					{
						price = (long)(goods[i].price * Mathf.Pow(1.07f , BuyCount)); 
					}
				}

				ShopItemViewInfo info = new ShopItemViewInfo(goods[i], price);

				newList.Add(info);
			}
		}

		_InfoList = newList;
	}

	public void init()
	{
		shopConfig = Main.Instance.ConfigMgr.GetConfig<ShopConfig>();
	}

	public ShopItemViewInfo GetShopInfoByLevel(int level)
	{
		List<ShopItemViewInfo> infos = InfoList;
		for (int i = 0; i < infos.Count; i++)
		{
			// Matches the requested level against each entry's id.
			if (infos[i].id == level)
			{
				return infos[i];
			}
		}

		return null;
	}

	public void BuyCar(int id, long price)
	{
		// Space is checked before money, so a player lacking both sees the no-space message. Every
		// error other than NoMoney falls into that branch.
		eErrorType errorType = ConditionCheck(price);
		if (errorType == eErrorType.None)
		{
			Car newCar = CarManager.CreateCar(id);
			Main.Instance.GamePlayer.GetNewCarFromShop(newCar, price);
		}
		else
		{
			string str = string.Empty;
			if (errorType == eErrorType.NoMoney)
			{
				str = "no-money";
			}
			else
			{
				str = "no-more-cultivate-dish";
			}
            DialogManger.Instance.OpenImageDialog(str);
		}
	}

	public enum eErrorType
	{
		None, NoSpace, NoMoney
	}

	public eErrorType ConditionCheck(long price)
	{
		if (!Main.Instance.GamePlayer.CarMgr.HasPlace())
		{
            return eErrorType.NoSpace;
		}

		if (Main.Instance.GamePlayer.Money < price)
		{
            return eErrorType.NoMoney;
		}

		return eErrorType.None;
	}
}
