/*
 * Animates the money label counting up from the previous balance to the player's current money
 * over ScrollTime, replaying the "MoneyBar" animation each call.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MoneyBarComponent : MonoBehaviour
{
    public Text MoenyText;
    public float ScrollTime = 1.5f;
    Animator anim;

    long nowMoney;
    string MoneyNum;
    Tween tw;
    public void UpdateMoney(long addMoney)
    {
        // e.g. money 1200 after adding 200 starts the count at 1000.
        nowMoney = Main.Instance.GamePlayer.Money - addMoney;

        anim = gameObject.GetComponent<Animator>();
        anim.Play("MoneyBar", 0, 0f);
        if (tw != null) {
            tw.Kill();
        }
        tw = DOTween.To(() => { return nowMoney; }, x => { nowMoney = x; }, Main.Instance.GamePlayer.Money, ScrollTime).OnUpdate(() => {
            MoenyText.text = MoneyUnit.MoneyToStr(nowMoney);
        });

    }
}
