/*
 * Exposes one public Text field, PerSecText, for the Inspector or other code to assign.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PerMoneyBarComponent : MonoBehaviour {
    public Text PerSecText;
}
