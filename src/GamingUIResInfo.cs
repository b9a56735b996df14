/*
 * Asset holding a list of entries, each giving the load paths of one set of main-screen parts:
 * background, track, grid, bars, buttons, grid button prefab and money effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamingUIResInfoAsset : ScriptableObject
{
    public List<GamingUIResInfo> Infos;
}

[System.Serializable]
public class GamingUIResInfo
{
    public string Background;
    public string RaceTrack;
    public string CarGrid;
    public string LevelBar;
    public string MoneyBar;
    public string PerMoneyBar;
    public string ShopGroup;
    public string SpeedUpBtn;
    public string TrashBtn;
    public string SettingBtn;
    public string StarArrowBtn;
    public string CarGridBtnLoadPath;
    public string MakeMoneyEffectPath;
}
