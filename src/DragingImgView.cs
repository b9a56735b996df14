/*
 * Floating image, with a level label, that follows the pointer while a car is dragged.
 * CreateInstance builds one GameObject under the given parent and adds this component, whose Awake
 * gives it a RectTransform, an Image and a Text. The Show methods fill them, SetPosition moves
 * them and DisableDragingImage hides them.
 */
using UnityEngine;
using Framework.UI;

using UnityEngine.UI;
public class DragingImgView : MonoBehaviour
{
    private static DragingImgView _instance;

    public static DragingImgView Instance
    {
        get { return _instance; }
    }

    public static bool HasInstance
    {
        get
        {
            return _instance != null;
        }
    }



    public static DragingImgView CreateInstance(Transform parent)
    {
        if (!_instance)
        {
            GameObject newGo = new GameObject("DragingImgView");
            if (parent)
                newGo.transform.SetParent(parent, false);
            // AddComponent runs Awake at once on an object active in the hierarchy, so the image
            // and label exist before CreateInstance returns.
            _instance = newGo.GetComponent<DragingImgView>();
            if (!_instance)
                _instance = newGo.AddComponent<DragingImgView>();
            if (!newGo.activeSelf)
                newGo.SetActive(true);
        }
        return _instance;
    }

    Image m_image;
    Text m_text;
    // Use this for initialization
    void Awake()
    {


        if (!m_image)
        {
            var rect = GetComponent<RectTransform>();
            
            if (!rect)
            {
                // A plain GameObject has only a Transform; adding a RectTransform replaces it so
                // the object can be laid out as UI.
                rect = gameObject.AddComponent<RectTransform>();
            }
            rect.pivot = new Vector2(0.5f, 0.5f);
            // Anchors sit at the parent's bottom-left corner with a default size of 263 by
            // 217; the Rect overload of ShowDragingImage resizes it.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(263, 217);
            m_image = rect.GetComponent<Image>();
            if (!m_image)
            {
                m_image = rect.gameObject.AddComponent<Image>();
            }
            // raycastTarget is off so the image under the finger does not block pointer enter
            // events on the cells, track and trash beneath it.
            m_image.raycastTarget = false;
            m_image.preserveAspect = true;
            m_image.enabled = false;
        }
        if (!m_text)
        {
            m_text = UIRuntimeUtility.CreateUI_Text("LevelTex", m_image.transform, 94.4f, 0, 120, 90, 1, 0, 1, 0, 1, 0);
            m_image.enabled = false;
        }
    }

    public void SetPosition(Vector3 position)
    {
        m_image.transform.position = position;
    }

    public void ShowDragingImage(Sprite sp, int level)
    {
        m_image.enabled = true;
        m_image.sprite = sp;
        // A negative level hides the label; 0 and above show it.
        m_text.enabled = level >= 0;
        m_text.text = level.ToString();
    }

    public void ShowDragingImage(Sprite sp, int level, Rect rect)
    {
        m_image.rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
        m_image.enabled = true;
        m_image.sprite = sp;
        m_text.enabled = level >= 0;
        m_text.text = level.ToString();
    }

    public void DisableDragingImage()
    {
        m_image.enabled = false;
        m_text.enabled = false;
        m_image.sprite = null;
    }


}
