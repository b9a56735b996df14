/*
 * Builds UI objects from code: a RectTransform under a parent, placed by its anchored position and
 * size, its anchors and its pivot, and the same with a Text on it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.UI
{
    public static class UIRuntimeUtility
    {
        public static RectTransform CreateUI_base(string name, Transform parent, float x, float y, float width, float height,
            float anchorMinX, float anchorMinY, float anchorMaxX, float anchorMaxY, float pivotX, float pivotY)
        {
            GameObject go = new GameObject(name);
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = new Vector2(anchorMinX, anchorMinY);
            rect.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
            rect.pivot = new Vector2(pivotX, pivotY);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        public static Text CreateUI_Text(string name, Transform parent, float x, float y, float width, float height,
            float anchorMinX, float anchorMinY, float anchorMaxX, float anchorMaxY, float pivotX, float pivotY)
        {
            RectTransform rect = CreateUI_base(name, parent, x, y, width, height, anchorMinX, anchorMinY, anchorMaxX, anchorMaxY, pivotX, pivotY);
            return rect.gameObject.AddComponent<Text>();
        }
    }
}
