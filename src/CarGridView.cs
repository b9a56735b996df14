/*
 * Builds and manages the parking-slot buttons in the slot grid. RefreshData unloads every child of
 * the configured group transforms and then loads one button prefab per parking space. Slots 0 to 9
 * go two to a group, and slots from 10 go one per group starting again at group 0 with the small
 * cell size. Each loaded view is added to _datas when its load callback runs. Newly unlocked slots
 * start hidden and are revealed one at a time through QueueActionManager after their open effect
 * plays. The same view list drives the merge highlight and the holding effect.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;
/// <summary>
/// 汽车车位管理器，逻辑最少，只配置，适配。
/// </summary>
public class CarGridView : MonoBehaviour
{
    [SerializeField]
    Transform[] m_transformsGroup;

    bool _isInit;

    List<CarGridItemView> _datas = new List<CarGridItemView>();

    /// <summary>
    /// 小格子的 sizeDelta
    /// </summary>
    [SerializeField]
    Vector2 SmallItemSzie = new Vector2(168f, 168f);
    /// <summary>
    /// 排列出来的最大数量<br/>
    /// 5列3行
    /// </summary>
    int MaxDataNum = 15;//5列3行

    List<Transform> _dels = new List<Transform>();

    /// <summary>
    /// 车与格子的映射数组
    /// </summary>
    public List<CarGridItemView> datas
    {
        get
        {
            return _datas;
        }
    }
    public CarGridItemView GetItemViewByIndex(int index)
    {

        // Indexes _datas in the order the views were added. That matches slot order only when the
        // load callbacks run in request order, and it throws before the views exist.
        return datas[index];
    }
    #region 动态加载配置
    public void RefreshData(int newCarGrid = 0)
    {
        _delChildren();
        int len = Main.Instance.GamePlayer.MaxParkingSpaceCap;
        for (int i = 0; i < len; i++)
        {
            // Maps slot i to a group. For example, slot 7 goes to group 3 (7 / 2), and slot 12
            // goes to group 2 (12 - 10) as a small cell.
            int localIndex;
            //配置新组
            bool isSmall = false;
            if (i >= 10)
            {
                localIndex = i - 10;
                isSmall = true;
            }
            else localIndex = i / 2;

            //新的没有 Button 预制件
            ResourcesLoadBridge.LoadPrefab(Main.Instance.GamingUIView.info.CarGridBtnLoadPath, (btn ,objs)=> {
                if (btn)
                {
                    btn.name = "Btn" + i;
                    btn.transform.SetParent(m_transformsGroup[localIndex], false);
                    if(isSmall) m_transformsGroup[localIndex].GetComponent<CarGridHLGHelper>().SetChildrenSize(SmallItemSzie);
                    CarGridItemView view = btn.GetComponent<CarGridItemView>();
                    if(!view)
                    {
                        view = btn.gameObject.AddComponent<CarGridItemView>();
                    }
                    // The last newCarGrid slots get false here and are revealed later by the
                    // effect. For example, with len 12 and newCarGrid 1, only slot 11 gets false.
                    // With the default of 0, every slot gets true and no effect is queued.
                    view.Setup(i, i >= len - newCarGrid ? false : true);
                    _datas.Add(view);
                    //  最后一个车位的解锁  不再每次进游戏 都显示一遍 解锁动画
                    if (i >= len - newCarGrid)//解锁，才显示动画
                    {
                        // nid copies i so that the delayed closures keep the value i has when this
                        // load callback runs.
                        int nid = i;
                        // Waits one frame and then queues the effect, so that open effects play
                        // one after another. Next must be called from the effect's completion
                        // callback, or every later queued action stalls.
                        DelayActionManager.Instance.AddDelayAction(new DelayToNextFrame(() =>
                        {
                            QueueActionManager.AddAction("PlayOpenGridEffect", () =>
                            {
                                Main.Instance.PlayOpenGridEffect(nid, () =>
                                {
                                    view.Visible = true;//播放动画视图显示  动画结束才显示空车位背景
                                    QueueActionManager.Next();
                                });
                            });
                        }));
                    }
                }
            });
        }
    }
    #endregion

    /// <summary>
    /// Collects every child first and unloads them afterwards. This keeps the child indexes read in
    /// the loop valid even if unloading detaches objects. It then empties _datas so the next
    /// RefreshData rebuilds it from scratch.
    /// </summary>
    void _delChildren()
    {
        for (int i = 0; i < m_transformsGroup.Length; ++i)
        {
            Transform grid = m_transformsGroup[i];
            if (grid.childCount > 0)
            {
                for (int j = 0; j < grid.childCount; ++j)
                {
                    _dels.Add(grid.GetChild(j));
                }
            }
        }
        //待删除的列表
        if (_dels.Count > 0)
        {
            for (int i = 0; i < _dels.Count; ++i)
            {
                ResourcesLoadBridge.UnLoadPrefab(_dels[i].gameObject);
            }
        }
        _dels.Clear();
        _datas.Clear();
        _isInit = false;
    }
    /// <summary>
    /// copy 自集团 CarSortManager.ShowCombineEffect(CarView view, bool onoff = true)
    /// </summary>
    /// <param name="view">拖动开始的那个车款车辆 item</param>
    /// <param name="onoff">是否开始移动车辆</param>
    public void ShowCombineEffect(CarGridItemView view, bool onoff = true)
    {
        for (int i = 0; i < _datas.Count; ++i)
        {
            if (view != _datas[i])
            {
                CarGridItemView temp = _datas[i];

                // Only standby cars take part. A car is lit if it has the dragged car's level, or
                // if the dragged car is Universal, and only while its level is below LastCarLevel.
                // For example, with LastCarLevel 20, dragging a level 5 car lights every other
                // standby level 5 car, but cars at level 20 are never lit.
                if (temp.HasCar && temp.Car.CarState == eCarState.Standby)
                {
                    if (temp.Car.Level == view.Car.Level || view.Car.InfoType == CarLevelInfoItemType.Universal)
                    {
                        if (temp.Car.Level < Main.Instance.GamePlayer.LastCarLevel)
                        {
                            temp.ShowCombineEffect(onoff);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设置比赛状态下的占位符状态
    /// </summary>
    public void SetRacingState()
    {
    }
    /// <summary>
    /// Exactly one view, the given item, keeps its holding effect on; every other view is cleared.
    /// Passing null clears all of them.
    /// </summary>
    public void SetHoldForGridItems(CarGridItemView item, bool hold)
    {
        for (int i = 0; i < _datas.Count; ++i)
        {
            if (_datas[i] == item)
            {
                _datas[i].HoldingEffect = hold;
            }
            else
            {
                _datas[i].HoldingEffect = false;
            }
        }
    }
}
