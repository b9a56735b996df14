/*
 * Passes pointer-enter events on this area unchanged to the DragTackingManager singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RacingAreaView : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnPointerEnter(eventData);
    }
}
