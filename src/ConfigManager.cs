/*
 * Stores config assets keyed by their exact runtime type. Adding two assets of the same type
 * throws. GetConfig throws if no asset of exactly that type was registered; an asset of a derived
 * type is not found under its base type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConfigManager{

	Dictionary<Type, ScriptableObject> _ConfigDic;

	public void init(ScriptableObject[] datas)
	{
		_ConfigDic = new Dictionary<Type, ScriptableObject>();

		for (int i = 0; i < datas.Length; i++)
		{
            _ConfigDic.Add(datas[i].GetType(), datas[i]);
		}
	}

	public T GetConfig<T>() where T : ScriptableObject
	{
		return _ConfigDic[typeof(T)] as T;
	}
		

}
