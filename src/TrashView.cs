/*
 * Trash bin view that passes pointer-enter events on to the drag tracker and plays its recycle
 * animation when asked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrashView : MonoBehaviour, IPointerEnterHandler
{
    private Animator anim;

    void Start()
    {
        anim = gameObject.GetComponent<Animator>();
    }

    #region 回收站动画状态机
    /// <summary>
    /// 进入
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        DragTackingManager.Instance.OnPointerEnter(eventData);
    }

    /// <summary>
    /// 回收时动画
    /// </summary>
    public void PlayAnimator()
    {
        // Layer 0 at normalized time 0 restarts the TrashBtn state from the beginning, even while
        // it is already playing.
        anim.Play("TrashBtn", 0, 0);
    }
    #endregion
}
