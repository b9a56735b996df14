/*
 * Sets the RectTransform sizeDelta of every direct child of this object to the given size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarGridHLGHelper : MonoBehaviour
{
    public void SetChildrenSize(Vector2 size)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child)
            {
                child.GetComponent<RectTransform>().sizeDelta = size;
            }
        }
    }
}
