/*
 * Level table asset with one row per player level, giving experience, car counts, reward money and
 * drive buff, looked up by 1-based level.
 */
using System;
using UnityEngine;

//自定义变量名以及类型 
[Serializable]
public class PlayerLevelInfoItem
{
    public int expForLevel;
    public int driveCarNum;
    public int parkingCarNum;
    public int upgradeAwardMoney;
    public float maxDriveBuff;
}

public class PlayerLevelInfo : ScriptableObject
{
    public PlayerLevelInfoItem[] playerLevelInfos;

    public PlayerLevelInfoItem GetPlayerInfoByLevel(int level)
    {
        if(level > playerLevelInfos.Length)
        {
            return null;
        }
        // Level 1 reads index 0; with 20 rows, level 20 reads index 19 and level 21 returns null
        // above.
        return playerLevelInfos[level - 1];
    }

    public int GetMaxLevel()
    {
        return playerLevelInfos.Length;
    }
}
