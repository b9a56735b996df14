/*
 * Single shared holder for popup dialogs under one root object. Text and image dialogs share the
 * prefab of the Baisc entry in the DialogTypeInfo list: they load it once, cache the instance by
 * path and reuse it on later calls. The other Open methods hand off to each view's own factory.
 * Every Open moves the root to the end of its siblings so the dialog layer draws above the rest of
 * the UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogManger
{
    private static DialogManger _instance;
    /// <summary>
    /// Maps a prefab load path to the live dialog instance created from it, so a second open edits
    /// and reshows that object instead of loading another.
    /// </summary>
    private Dictionary<string, GameObject> _DialogPrefabCache = new Dictionary<string, GameObject>();

    GameObject _root;
    DialogTypeInfo _info;
    public DialogManger(GameObject root, DialogTypeInfo info)
    {
        _root = root;
        _info = info;
    }

    public static DialogManger Instance
    {
        get { return _instance; }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    /// <summary>
    /// Only the first call creates the manager; later calls return it unchanged and ignore their
    /// arguments, and Instance stays null until this runs.
    /// </summary>
    public static DialogManger CreateInstance(GameObject root, DialogTypeInfo info)
    {
        if (_instance == null)
        {
            _instance = new DialogManger(root, info);
        }
        return _instance;
    }
    public void OpenTextDialog(string mess)
    {
        string path = _info.Infos.Find(i=> { return i.type == DialogTypeEnum.Baisc; }).prefabLoadPath;
        _root.transform.SetAsLastSibling();

        Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(8));

        // A cached entry compares equal to null once its object has been destroyed; the prefab is
        // then loaded again and the entry overwritten.
        if (_DialogPrefabCache.ContainsKey(path) && _DialogPrefabCache[path] != null)
        {
            var t1 = _DialogPrefabCache[path].GetComponent<BaseDialogView>();
            if (t1)
            {
                // Turning the object off before setting the text and on again makes an
                // already-open dialog go through disable and enable again.
                t1.gameObject.SetActive(false);
                t1.Label.text = mess;
                t1.gameObject.SetActive(true);
            }

        }
        else
        {
            // The prefab instance arrives through a callback, and only there is it parented, given
            // the text and cached.
            Framework.ResourcesLoadBridge.LoadPrefab(path, (prefab, objs) =>
            {
                if (prefab)
                {
                    // Passing false keeps the prefab's local layout instead of its world position.
                    prefab.transform.SetParent(_root.transform, false);
                    var t = prefab.GetComponent<BaseDialogView>();
                    if (t)
                    {
                        t.Label.text = mess;
                    }
                    if (_DialogPrefabCache.ContainsKey(path))
                    {
                        _DialogPrefabCache[path] = t.gameObject;
                    }
                    else
                    {
                        _DialogPrefabCache.Add(path, t.gameObject);
                    }
                }
            });
        }
    }

    public void OpenImageDialog(string imageName)
    {
        string path = _info.Infos.Find(i => { return i.type == DialogTypeEnum.Baisc; }).prefabLoadPath;
        _root.transform.SetAsLastSibling();

        Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(8));

        if (_DialogPrefabCache.ContainsKey(path) && _DialogPrefabCache[path] != null)
        {
            var t1 = _DialogPrefabCache[path].GetComponent<BaseDialogView>();
            if (t1)
            {
                t1.gameObject.SetActive(false);
                CommonFunction.Instance.ImageChangeSprite(imageName, t1.Img);
                t1.gameObject.SetActive(true);
            }
        }
        else
        {
            Framework.ResourcesLoadBridge.LoadPrefab(path, (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(_root.transform, false);
                    var t = prefab.GetComponent<BaseDialogView>();
                    if (t)
                    {
                        CommonFunction.Instance.ImageChangeSprite(imageName, t.Img);
                    }
                    if (_DialogPrefabCache.ContainsKey(path))
                    {
                        _DialogPrefabCache[path] = t.gameObject;
                    }
                    else
                    {
                        _DialogPrefabCache.Add(path, t.gameObject);
                    }
                }
            });
        }
    }

    public void OpenLevelUpDialog(Player.LevelUpData level)
    {
        OpenLevelUpDialog(level, null);
    }

    /// <summary>
    /// The close callback first runs closeAction, then grows the car grid when the level granted
    /// parking spaces; the start arrow refresh instead runs right away when drive slots were
    /// granted.
    /// </summary>
    public void OpenLevelUpDialog(Player.LevelUpData level, Action closeAction)
    {
        Debug.Log("升级了!!!现在等级:" + Main.Instance.GamePlayer.PlayerLevel);
        _root.transform.SetAsLastSibling();
        LevelUpView.CreateLevelUpView(_root.transform, level.ParkingSpace, level.DriveCarNum, level.Money, () =>
        {
            if (closeAction != null)
                closeAction();

            if (level.ParkingSpace > 0)
            {
                Main.Instance.GamingUIView.CarGrid.RefreshData(level.ParkingSpace);
            }
        });

        if (level.DriveCarNum > 0)
        {
            Main.Instance.GamingUIView.RefreshDataStartArrowUI();
        }
    }

    public void OpenNewCarshowDialog(Action closeAction = null)
    {
        _root.transform.SetAsLastSibling();
        NewCarshowUIView.CreateNewCarshowUI(_root.transform, Main.Instance.GamePlayer.MaxCarLevel, closeAction);
    }


    public void OpenCollectNotifyViewDialog(long money, Action<CollectNotifyView> closeAction = null, Action<CollectNotifyView> rewardAction = null)
    {
        _root.transform.SetAsLastSibling();
        CollectNotifyView.CreateCollectNotifyView(_root.transform, money, closeAction, rewardAction);
    }

    public void OpenSettingWindowDialog(Action closeAction = null)
    {
        _root.transform.SetAsLastSibling();
        SettingWindowView.CreateSettingWindow(_root.transform, closeAction);
    }
}
