/*
 * Flies a plane horizontally across the main canvas, waiting flyInterval seconds between passes.
 * While the plane is over the middle of the screen, it may drop a reward crate that falls and then
 * vanishes. Start places the plane and schedules the first GoFly, and FlyFinish resets it and
 * schedules the next, so the loop runs for the plane's whole lifetime. FixedUpdate rolls for a
 * drop, then blocks further drops until a cooldown taken from the player settings has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Framework;

public class TransportPlane : MonoBehaviour
{
    private Vector3 startPos;
    private Vector3 targetPos;
    private Vector3 startAirdropPos;
    private Vector3 endAirdropPos;
    private RectTransform parentRT;
    /// <summary>
    /// planeMoveTime is the number of seconds per pass; flyInterval is the number of seconds
    /// between passes.
    /// </summary>
    private float planeMoveTime = 7;
    private float flyInterval = 20;
    private bool canAirdrop = true;
    private float rTime = 0;

    private void Awake()
    {
    }

    void Start()
    {
        parentRT = Main.Instance.MainCanvas.transform as RectTransform;
        Rect rect = parentRT.rect;
        // Points are given in canvas-local units scaled by the canvas rect, then converted to
        // world space. For example, a canvas 1080 wide gives start and target x of -756 and 756,
        // and a drop band from -486 to 486.
        startPos = parentRT.TransformPoint(-rect.width * 0.7f, rect.height * 0.4f, 0);
        targetPos = parentRT.TransformPoint(rect.width * 0.7f, rect.height * 0.4f, 0);
        startAirdropPos = parentRT.TransformPoint(-rect.width * 0.45f, 0, 0);
        endAirdropPos = parentRT.TransformPoint(rect.width * 0.45f, 0, 0);
        transform.position = startPos;

        DelayActionManager.Instance.AddDelayAction
            (new DelayBySeconds(flyInterval, () =>
                {
                    GoFly();
                }));
    }

    public void GoFly()
    {
        // Only x is tweened, so the plane keeps the height taken from startPos, and the linear
        // ease gives it constant speed.
        transform.DOMoveX(targetPos.x, planeMoveTime).SetEase(Ease.Linear).OnComplete(FlyFinish);
    }

    private void FlyFinish()
    {
        transform.position = startPos;
        DelayActionManager.Instance.AddDelayAction
        (new DelayBySeconds(flyInterval, () =>
            {
                GoFly();
            }));
    }

    void AirDrop()
    {
        Framework.ResourcesLoadBridge.LoadPrefab("Objects/Airdrop/AirdropContent",
            (prefab, objs) =>
            {
                if (prefab)
                {
                    prefab.transform.SetParent(parentRT, false);
                    prefab.transform.position = transform.position;
                    Rect rect = parentRT.rect;
                    // The crate falls straight down from the plane to 0.6 of the canvas height
                    // below the pivot. The fall takes a random time between the player's minimum
                    // and maximum and ends with the crate destroyed.
                    Vector3 targetPos = parentRT.TransformPoint(new Vector3(prefab.transform.position.x, -rect.height * 0.6f, 0));
                    prefab.transform.DOMoveY(targetPos.y,
                        (Random.Range(Main.Instance.GamePlayer.airDropMoveMinTime, Main.Instance.GamePlayer.airDropMoveMaxTime))).SetEase(Ease.Linear).OnComplete(() =>
                        {
                            GameObject.Destroy(prefab);
                            prefab = null;
                        });
                }
            });
    }

    private void FixedUpdate()
    {
        if (canAirdrop)
        {
            if (transform.position.x > startAirdropPos.x)
            {
                if (transform.position.x < endAirdropPos.x)
                {
                    // Rolled on each fixed step while the plane is inside the band. Random.Range
                    // excludes its top value, so the chance is 1 in probabilityDenominator per
                    // step; a value of 50, for example, gives 2%.
                    if (Random.Range(0, Main.Instance.GamePlayer.probabilityDenominator) < 1)
                    {
                        canAirdrop = false;
                        AirDrop();
                    }
                }
            }
        }
        // The cooldown counts from the drop, and no new roll happens until airDropDurationTime
        // seconds have passed, even on a later pass.
        if (!canAirdrop)
        {
            rTime += Time.deltaTime;
            if (rTime >= Main.Instance.GamePlayer.airDropDurationTime)
            {
                rTime = 0;
                canAirdrop = true;
            }
        }
    }
}
