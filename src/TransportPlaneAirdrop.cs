/*
 * Turns a falling crate into a tappable reward. Start loads the crate's image as a child, and a
 * tap plays a sound, takes the amount from GetJellyFishAward, shows it and a click effect at the
 * crate's position, then removes the crate.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Framework;

public class TransportPlaneAirdrop : MonoBehaviour
{
    private float baseSpeed = 2;
    private float toleranceRange;
    private RectTransform selfRT;
    private Button button;

    private void Awake()
    {
        selfRT = transform as RectTransform;
        button = GetComponent<Button>();
    }

    void Start()
    {
        toleranceRange = 3;
        Framework.ResourcesLoadBridge.LoadPrefab("Objects/Airdrop/AirdropImage",
            (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(selfRT, false);
                }
            });
    }

    void OnEnable()
    {
        // The listener is added on enable and removed on disable, so re-enabling never registers
        // the click twice.
        button.onClick.AddListener(_onClick);
    }

    void OnDisable()
    {
        button.onClick.RemoveListener(_onClick);
    }

    private void _onClick()
    {
        AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(2));
        // Position and amount are saved before the object is destroyed below, so the effect
        // callbacks use these saved values instead of this transform.
        Vector3 pos = transform.position;
        long money = Main.Instance.GamePlayer.GetJellyFishAward();

        Main.Instance.PlayEffect("Effect/MakeMoney/MakeMoney", (prefab) =>
        {
            if (prefab)
            {
                prefab.transform.SetParent(Main.Instance.EffectLayer, false);
                prefab.name = "MakeMoneyEffect";
                Text t = prefab.transform.Find("Text").GetComponent<Text>();
                t.text = MoneyUnit.MoneyToStrThree(money);
                prefab.transform.position = pos;
            }
        });

        Main.Instance.PlayEffect("Effect/CarClick/CarClick", (prefab) =>
        {
            if (prefab)
            {
                prefab.transform.SetParent(Main.Instance.EffectLayer, false);
                prefab.name = "CarClick";
                prefab.transform.position = pos;
            }
        });

        Destroy(this.gameObject);
    }


}
