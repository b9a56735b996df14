/*
 * Returns the configured audio load path at the given index, or null when the index is out of
 * range.
 */
using UnityEngine;
public class AudioAssetInfo
{
	public AudioAssetInfo ()
	{
		
	}

	public static string GetLoadPathFromIndex (int index)
	{
		if (index >= 0 && index < Main.Instance.ConfigMgr.GetConfig<GameInfo> ().AudioAssetLoadPaths.Count) {
			return Main.Instance.ConfigMgr.GetConfig<GameInfo> ().AudioAssetLoadPaths [index];
		}
		return null;
	}
}
