/*
 * On enable, the dialog grows from 0.05 to full scale over StarAnimDuration, then waits
 * DisplayDuration. After the wait it calls OnDialogFinish if that is set, and otherwise destroys
 * itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BaseDialogView : MonoBehaviour
{
	public Text Label;
	public Image Img;
	public System.Action OnDialogFinish;
	public float StarAnimDuration = 0.5f;
	public float DisplayDuration = 1f;

	void OnEnable ()
	{
		// Kills any running tween on this transform, so re-enabling restarts the grow from the
		// start.
		DOTween.Kill (transform);
		transform.localScale = new Vector3 (0.05f, 0.05f, 0.05f);
		transform.DOScale (1.0f, StarAnimDuration).OnComplete (WaitforDispose);
	}

	void WaitforDispose ()
	{
		StartCoroutine (WaitforDisposeFunc ());
	}

	IEnumerator WaitforDisposeFunc ()
	{
		yield return new WaitForSeconds (DisplayDuration);
		if (OnDialogFinish != null) {
			OnDialogFinish ();
		} else {
			Object.Destroy (gameObject);
		}
	}

}
