/*
 * Bridges the game to a native ad plugin on Android. CreateInstance makes one shared instance and
 * runs init. Each ad call then stores a success action and a fail action under a fresh key and
 * sends that key to the plugin. The plugin answers with a message of the form key@result, and
 * msgProcess looks up the key, removes it and runs the matching action. A message keyed pushstate
 * reports ad display events instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SDKManager : MonoBehaviour {
	public enum SDKPlatformEnum {
		Android,
		IOS
	}

	public enum AdPlaceEnum {
		Bottom, // 底部
		DoubleSpeed, //双倍工资
		DoubleIncome, // 双倍刷新资金
		FreeBuy, // 金色菜单免费购买一次
		ExitShop // 离开商店
	}

	private static SDKManager _instance;

	public static SDKManager Instance {
		get { return _instance; }
	}

	public static bool HasInstance {
		get { return _instance != null; }
	}

	/// <summary>
	/// Later calls return the first instance and ignore both arguments. A given target is reused,
	/// and an existing SDKManager component on it is kept rather than duplicated. init runs only on
	/// the first creation.
	/// </summary>
	public static SDKManager CreateInstance(GameObject target, SDKPlatformEnum platformEnum) {
		if (!_instance) {
			if (!target) target = new GameObject("SDKManager");
			_instance = target.GetComponent<SDKManager>();
			if (!_instance) _instance = target.AddComponent<SDKManager>();
			if (!target.activeSelf) target.SetActive(true);

			_instance.init(platformEnum);
		}

		return _instance;
	}

	AndroidJavaClass m_Jclass;
	AndroidJavaObject m_JObject;

	protected AndroidJavaObject Jobject {
		get {
			if (m_Jclass == null) m_Jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (m_JObject == null) m_JObject = m_Jclass.GetStatic<AndroidJavaObject>("currentActivity");
			return m_JObject;
		}
	}

	private SDKPlatformEnum _platform;
	private bool _isInit;
	private int _callCount;

	public bool IsInit {
		get { return _isInit; }
	}

	/// <summary>
	/// The plugin receives the object name SDKManager and the handler name onMsgFromAndroid, which
	/// match the default object made in CreateInstance and the method below. If the call throws,
	/// _isInit stays false and every ad method returns at once. On IOS _isInit becomes true with no
	/// native call.
	/// </summary>
	public void init(SDKPlatformEnum platformEnum) {
		_platform = platformEnum;
		try {
			if (_platform == SDKPlatformEnum.Android) {
				Jobject.Call("init", "SDKManager", "onMsgFromAndroid");
			}
		
			_isInit = true;
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
	}

	public void HasAdIsReady(AdPlaceEnum place, Action<bool> callback) {
		if (!_isInit) return;

		try {
			// The key joins a hash of the current time with a counter, so two calls in the same
			// moment still get different keys; the third call, for example, gives <timehash>_3.
			// The bool callback is split into a success action that passes true and a fail action
			// that passes false.
			string hash = Time.realtimeSinceStartup.GetHashCode().ToString() + "_" + (++_callCount);
			_addActionToCache(hash, () => {
					if (null != callback) callback(true);
				},
				() => {
					if (null != callback) callback(false);
				});
			Debug.LogWarning("* SDK.HasAdIsReady > id = " + hash);
			if (_platform == SDKPlatformEnum.Android) {
				Jobject.Call("hasAdIsReady", hash, (int) place);
			}
		}
		catch (Exception e) {
			Debug.LogException(e);
		}
	}
///广告功能的公共方法
	public void RequestAd(AdPlaceEnum place, Action onSuccess = null, Action onFail = null) {
		if (!_isInit) return;

		try {
			// Keys are built the same way as in HasAdIsReady. On IOS nothing is sent, so the
			// actions wait in the cache until a message with this key arrives.
			string hash = Time.realtimeSinceStartup.GetHashCode().ToString() + "_" + (++_callCount);
			_addActionToCache(hash, onSuccess, onFail);
			Debug.LogWarning("* SDK.RequestAd > id = " + hash);
			if (_platform == SDKPlatformEnum.Android) {
				Jobject.Call("requestAd", hash, (int) place);
			}

		}
		catch (Exception e) {
			Debug.LogException(e);
		}
	}

	#region
	private HashSet<string> m_hsList = new HashSet<string>();
	private Dictionary<string, Action> m_successList = new Dictionary<string, Action>();
	private Dictionary<string, Action> m_failList = new Dictionary<string, Action>();

	/// <summary>
	/// The three collections stay in step under one key. A key that is already present is ignored,
	/// so its first actions are kept.
	/// </summary>
	protected void _addActionToCache(string hash, Action onSuccess = null, Action onFail = null) {
		if (!m_hsList.Contains(hash)) {
			m_hsList.Add(hash);
			m_successList.Add(hash, onSuccess);
			m_failList.Add(hash, onFail);
		}
	}

	protected void _removeActionFromCache(string hash) {
		m_hsList.Remove(hash);
		m_successList.Remove(hash);
		m_failList.Remove(hash);
	}

	#endregion

	protected void onMsgFromAndroid(string str) {
		msgProcess(str);
	}

	protected void onMsgFromIOS(string str) {
		msgProcess(str);
	}

	/// <summary>
	/// Expects at least one '@'. For example, "123_2@success|x" gives key "123_2" and cmd
	/// "success", because anything after the first '|' is split off from cmd. A first part of init,
	/// in any letter case, is dropped.
	/// </summary>
	protected void msgProcess(string str) {
		string[] p1 = str.Split('@');
		if (p1[0].ToLower() == "init") return;

		string key = p1[0];
		string cmd;
		if (p1[1].Contains("|")) {
			string[] p2 = p1[1].Split('|');
			cmd = p2[0];
			string[] temparams = new string[p2.Length - 1];
			for (int i = 0; i < temparams.Length; i++) {
				temparams[i] = p2[i + 1];
			}

		} else {
			cmd = p1[1];
		}

		Debug.LogWarning("* SDK.onMsgFromSDK : key = " + key + ", cmd = " + cmd );
		if (m_hsList.Contains(key))  {

			Action onSuccess = m_successList[key];
			Action onFail = m_failList[key];
			// The entry is removed before either action runs, so each key is answered at most
			// once. An unknown cmd still removes the entry without running anything.
			_removeActionFromCache(key);
			switch (cmd.ToLower()){
				case "true":
				case "1":
				case "success":
					if (onSuccess != null) {
						Debug.LogWarning("* SDK.onMsgFromSDK do sucess()");
						onSuccess();
					}
					else
						Debug.LogError("*** SDK.onMsgFromSDK no sucess Action to do");
					break;
				case "false":
				case "0":
				case "fail":
					if (onFail != null) {
						Debug.LogWarning("* SDK.onMsgFromSDK do fail()");
						onFail();
					}
					else
						Debug.LogError("*** SDK.onMsgFromSDK no fail Action to do");
					break;
				default:
					Debug.LogWarning ("* SDKManager.onMsgFromIOS" + str);
					break;
			}
			onSuccess = null;
			onFail = null;
		}
		

		else if(key.ToLower () == "pushstate"){
			// Only displayadstart has an effect: it sets Main.Instance.isAdPaused. The other
			// states are accepted and ignored.
			switch(cmd.ToLower ()){
				case "adloading":
					break;
				case "displayadstart":
					Main.Instance.isAdPaused = true;
					Debug.LogWarning("* SDKManager.onMsgFromIOS ** 设置 isAdPaused 为true");
					break;
				case "displayadexit":
					break;
				case "adpreload":
					break;
			}
		}
	}
}
