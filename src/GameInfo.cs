/*
 * Serializable asset that stores the resource load paths the game reads for its views, effects,
 * reward items and audio clips; it holds only data and has no behaviour.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

//自定义变量名以及类型 
[System.Serializable]
public class GameInfo : ScriptableObject
{
    public string GameName;
    public string ShopAssetPath;
    public string ShopItemAssetPath;
    public string LevelUpViewAssetPath;
    public string NewCarShowAssetPath;
    public string CollectNotifyViewAssetPath;
    public string DoubleSpeedViewAssetPath;
    public string NewGuideViewAssetPath;
    public string NoviceguidanceEffectAssetPath;
    public string SettingWindowAssetPath;
    public List<string> RewardItemAssetPaths;
    public List<string> AudioAssetLoadPaths;
}
