/*
 * Implements IPointerClickHandler so that click events on its UI object reach OnPointerClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OpenClickGiftView : MonoBehaviour, IPointerClickHandler {
    public void OnPointerClick(PointerEventData eventData) {
    }
}
