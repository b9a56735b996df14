/*
 * Config asset listing, for each dialog type, the prefab path to load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// 小提示 配置类
///</summary>
public class DialogTypeInfo : ScriptableObject
{
    public List<DialogInfo> Infos;
}
[Serializable]
public class DialogInfo
{
    public DialogTypeEnum type;

    public string prefabLoadPath;
}
