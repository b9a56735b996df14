/*
 * Moves a car image along a looping path each frame, using the race distance stored in its car
 * data, and shows that car's icon. CreateCarView loads the prefab, parents it under the main car
 * group, binds the car and path through SetStart, then starts racing for that car. A click adds a
 * local rush buff only if none is active and plays a click effect. SetStart replays the effect
 * when the car already carries the buff. The speed tail is hidden only when no global rush buff
 * exists.
 */
using Framework;
using Framework.Graphic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class RacingCarView : MonoBehaviour, IPointerClickHandler
{
    public GEVPathBase m_Path;
    public float m_Position;
    public GEVPathBase.PositionUnits m_PositionUnits = GEVPathBase.PositionUnits.Distance;
    /// <summary>
    /// Extra local rotation applied after the path orientation; the default is 90 degrees on X.
    /// </summary>
    public Vector3 Roffset = new Vector3(90, 0, 0);
    /// <summary>
    /// While true, the car stops following the path and keeps its last transform.
    /// </summary>
    public bool PauseRuning = false;
    public Image CarIcon;


    public GameObject SpeedTail;
    private Car carData;
    /// <summary>
    /// Guards the tail toggles so repeated show or hide calls do nothing.
    /// </summary>
    private bool isShowTail;




    public Car Car
    {
        get
        {
            return carData;
        }
    }
    public static void CreateCarView(Car car, System.Action<RacingCarView> finishCallback = null)
    {
        ResourcesLoadBridge.LoadPrefab("Objects/cars/car", (obj, objs) =>
        {

            RacingCarView carView = obj.GetComponent<RacingCarView>();
            if (!carView)
            {
                carView = obj.AddComponent<RacingCarView>();
            }
            carView.transform.SetParent(Main.Instance.CarGroup.transform, false);
            // The car starts at position zero, but it is moved to its stored distance as soon as
            // its position is next evaluated.
            carView.SetStart(car, 0, Main.Instance.CarLoopPath);
            carView.SetCarIcon();
            Main.Instance.GamePlayer.StartRacing(car);

            if (finishCallback != null)
                finishCallback(carView);
        });
    }

    void Awake()
    {
        // Falls back to the child named CarImage when no icon is assigned in the inspector.
        if (!CarIcon)
            CarIcon = transform.Find("CarImage").GetComponent<Image>();
    }
    void Update()
    {

        UpdateCarPosition();
    }

    public void SetStart(Car car, float starPosition, GEVPathBase carLoopPath)
    {
        carData = car;

        SetCarIcon();
        SetCarSpeedTail();

        m_Position = starPosition;
        m_Path = carLoopPath;
        //1. 车辆当前 buffShow
        RecoverCarBuffShow();
    }
    public void UpdateCarPosition()
    {
        if (m_Path != null && !PauseRuning)
        {
            // The stored distance is divided by the lap length and multiplied by the path length to give a
            // distance along the path.
            m_Position = m_Path.PathLength * (carData._currentDistance / CourtManager.LapLength);

            transform.position = m_Path.EvaluatePositionAtUnit(m_Position, m_PositionUnits);
            transform.rotation = m_Path.EvaluateOrientationAtUnit(m_Position, m_PositionUnits);
            transform.Rotate(Roffset);
        }
    }

    public void SetCarIcon()
    {
        Framework.ResourcesLoadBridge.LoadSprite(carData.RacingCarImg, (sp, objs) =>
        {
            // If the sprite fails to load, the existing icon is kept.
            if (sp)
            {
                CarIcon.sprite = sp;
            }
        });
    }
    public void SetCarSpeedTail()
    {
    }
    public void ShowSpeedTail()
    {
        if (isShowTail)
        {
            return;
        }
        SpeedTail.gameObject.SetActive(true);
        isShowTail = true;
    }
    public void HideSpeedTail()
    {
        if (!isShowTail)
        {
            return;
        }

        // A running global rush buff keeps the tail visible even when the local effect ends.
        if (Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff") == null)
        {
            SpeedTail.gameObject.SetActive(false);
            isShowTail = false;
        }
    }

    #region 鼠标操作

    public void OnPointerClick(PointerEventData eventData)
    {

        Debug.Log("点击车辆");
        //点击加速buff
        if (Car.GetLocalBuff("LocalRushBuff") == null)
        {
            LocalRushBuff rushBuff = new LocalRushBuff();
            Car.AddLocalBuff(rushBuff);
            playRushEffect();
        }
    }

    private void playRushEffect()
    {
        Main.Instance.PlayEffect("Effect/CarClick/CarClick", (go) =>
        {
            // The effect is placed where the car is when it spawns and does not follow the car.
            go.transform.position = transform.position;
        });

    }
    #endregion


    #region buff表现
    // 局部buff恢复
    public bool RecoverCarBuffShow()
    {
        // m_Path must already be set, which is why SetStart assigns it before calling this.
        BuffComponent rushBuff = Car.GetLocalBuff("LocalRushBuff");
        if (rushBuff != null)
        {
            // Snaps the car to its current distance first so the replayed effect appears at the
            // car.
            m_Position = m_Path.PathLength * (carData._currentDistance / CourtManager.LapLength);
            transform.position = m_Path.EvaluatePositionAtUnit(m_Position, m_PositionUnits);
            transform.rotation = m_Path.EvaluateOrientationAtUnit(m_Position, m_PositionUnits);
            transform.Rotate(Roffset);

            playRushEffect();
            return true;
        }
        return false;
    }
    #endregion

}
