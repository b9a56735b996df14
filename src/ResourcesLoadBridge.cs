/*
 * The game's one way to load assets from Resources. Each load calls back at once with the asset
 * and the extra arguments it was given. A prefab comes back as a new instance under the prefab's
 * own name; a sprite goes through LoadSpriteHook when one is set (SpritesCacheManager sets it).
 */
using System;
using UnityEngine;

namespace Framework
{
    public static class ResourcesLoadBridge
    {
        public static event Action<string, Action<Sprite, object[]>, object[]> LoadSpriteHook;

        /// <summary>
        /// Calls back with null, after logging it, when there is no prefab at path.
        /// </summary>
        public static void LoadPrefab(string path, Action<GameObject, object[]> finishCallback, params object[] param)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            GameObject go = null;
            if (prefab)
            {
                go = UnityEngine.Object.Instantiate(prefab);
                go.name = prefab.name;
            }
            else
            {
                Debug.LogError("*** ResourcesLoadBridge.LoadPrefab Error : no prefab at " + path);
            }
            if (finishCallback != null)
            {
                finishCallback(go, param);
            }
        }

        public static void UnLoadPrefab(GameObject go)
        {
            UnityEngine.Object.Destroy(go);
        }

        public static void LoadSprite(string path, Action<Sprite, object[]> finishCallback, params object[] param)
        {
            if (LoadSpriteHook != null)
            {
                LoadSpriteHook(path, finishCallback, param);
                return;
            }
            Sprite sp = Resources.Load<Sprite>(path);
            if (finishCallback != null)
            {
                finishCallback(sp, param);
            }
        }

        public static void LoadAll<T>(string path, Action<T[], object[]> finishCallback, params object[] param) where T : UnityEngine.Object
        {
            T[] assets = Resources.LoadAll<T>(path);
            if (finishCallback != null)
            {
                finishCallback(assets, param);
            }
        }
    }
}
