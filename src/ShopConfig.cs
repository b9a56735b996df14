/*
 * Shop asset listing the goods rows; ShopItemViewInfo pairs one row with a price supplied at
 * construction, which can differ from the row's own price, and exposes the row's id, icon and
 * unlock level.
 */
using UnityEngine;

[System.Serializable]
public class goodsInfo
{
    public string name;
    public int carID;
    public long price;
    public int openLevel;
    public string imagePath;
}

public class ShopConfig : ScriptableObject
{
    public goodsInfo[] GoodsInfos;
}


public class ShopItemViewInfo
{
    public readonly long Price;

    public ShopItemViewInfo(goodsInfo config, long nowPrice)
    {
        _config = config;
        Price = nowPrice;
    }

    private readonly goodsInfo _config;

    public int id { get { return _config.carID; } }

    public string IconPath { get { return _config.imagePath; } }

    public int openLevel { get { return _config.openLevel; } }
}
