/*
 * Forwards pointer enter to the drag tracker, where an area without a drop target clears the
 * current target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EmptyAreaView : MonoBehaviour, IPointerEnterHandler
{

    public void OnPointerEnter(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnPointerEnter(eventData);
    }

}
