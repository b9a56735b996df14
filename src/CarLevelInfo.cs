/*
 * Defines one row of car config and the asset holding all rows. Level n is looked up at index n -
 * 1. Level 99 or -1 returns a single universal entry that is built lazily, and its own level is
 * set to -1 so both keys lead to the same item.
 */
using System;
using UnityEngine;

/// <summary>
/// 最小的配置单元，为加载 json 表的所准备。
/// 配置动态json 时，一行记录对应的一个 CarLevelInfoItem 项
/// 配置加载器，首先需要一个配置表，在加载器(在这里是一个静态类，且本版本竟然要初始化对象)，它会对应到这个表类 的实例，且一个项类，对应那个类中的静态数组，或者是定量的数组。
/// </summary>
[Serializable]
public class CarLevelInfoItem
{
    public string name;
    public int level;
    public float lapReward;
    public int expForCompound;
    public float baseSpeed;
    public uint price;
    public string parkingCarImg;
    public string racingCarImg;
    public CarLevelInfoItemType type;
}

/// <summary>
/// 车辆配置静态类，静态数组问题
/// </summary>
public class CarLevelInfo : ScriptableObject
{
	public CarLevelInfoItem[] curCarLevelInfos;

    /// <summary>
    /// Not serialized, so the universal entry is never stored in the asset and is rebuilt at
    /// runtime.
    /// </summary>
    [System.NonSerialized]
	CarLevelInfoItem mergeMan;
	
	public CarLevelInfoItem GetCarDataByLevel(int level)
	{
		if (level == 99 || level ==  -1)
		{
            //通用的车辆配置；通用问题
			if(mergeMan == null || string.IsNullOrEmpty(mergeMan.parkingCarImg)) 
			{
				mergeMan = new CarLevelInfoItem();
				mergeMan.name = "mergeMan";
				mergeMan.price = 0u;
				mergeMan.level = -1;
				mergeMan.racingCarImg = string.Empty;
				mergeMan.parkingCarImg = "Textures/carrierdisplay_scene01_02@carrierdisplay_scene01_lv-1";
				mergeMan.type = CarLevelInfoItemType.Universal;
			}
			return mergeMan;
		}

		// For example, level 1 reads index 0. Level 0 or a level past the array end logs an error
		// and returns null.
		int index = level - 1;
		if (index >= 0 && index < curCarLevelInfos.Length)
		{
			return curCarLevelInfos[index];
		}

        Debug.LogError(string.Format("*** CarLevelInfo.GetCarDataByLevel Error :: level = {0} , curCarLevelInfos.length = {1}", level, curCarLevelInfos == null ? " null" : curCarLevelInfos.Length.ToString()));
		return null;
	}
}
