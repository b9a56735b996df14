/*
 * Tracks one drag of a car across the parking grid and decides what the drop does. OnBeginDrag
 * starts only for a parked car and locks tracking to that pointer id, OnDrag moves a floating copy
 * of the car image, and OnPointerEnter records the grid cell, racing area or trash under the
 * pointer. OnEndDrag then merges, swaps, moves, sells or sends the car to the track, or flies it
 * back to its cell. Views pass pointer events in, as EmptyAreaView does, and Instance is null
 * until CreateInstance runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragTackingManager
{
    private static DragTackingManager _instance;

    Transform _root;
    /// <summary>
    /// _isTouchDown and _touchId make the drag single-pointer: events from any other pointer id are
    /// ignored until this drag ends.
    /// </summary>
    bool _isTouchDown = false;
    /// <summary>
    /// Last drop target entered during the drag, or null when the pointer is over none; OnEndDrag
    /// acts on it.
    /// </summary>
    GameObject _currentEnter = null;
    int _touchId = -1;

    public DragTackingManager(Transform root)
    {
        _root = root;
    }

    public static DragTackingManager Instance
    {
        get { return _instance; }
    }

    public static DragTackingManager CreateInstance(Transform root)
    {
        if (_instance == null)
        {
            _instance = new DragTackingManager(root);
        }
        return _instance;
    }




    void showDragingImage(Sprite sp, int level, Rect rect)
    {
        if (!DragingImgView.HasInstance)
        {
            DragingImgView.CreateInstance(_root);
        }
        DragingImgView.Instance.ShowDragingImage(sp, level, rect);
    }

    void DisableDragingImage()
    {
        if (DragingImgView.HasInstance)
        {
            DragingImgView.Instance.DisableDragingImage();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A second drag starting while one is tracked is ignored.
        if (_isTouchDown) return;
        _currentEnter = null;
        var t = eventData.pointerPress.GetComponent<CarGridItemView>();
        // Only a parked car can be dragged; cars in other states are handled by OnPointerClick.
        if (t && t.HasCar && t.Car.CarState == eCarState.Standby)
        {
            _isTouchDown = true;
            _touchId = eventData.pointerId;
            // The source cell shows a ghost icon while the copy follows the pointer, and
            // ShowCombineEffect stays on for this cell until the drop.
            t.IconVType = CarGridItemView.IconVTypeEnum.GhostIcon;
            Main.Instance.GamingUIView.CarGrid.ShowCombineEffect(t, true);
            showDragingImage(t.GetCarImage(), t.Car.Level, t.GetCarIconRect());

        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isTouchDown || _touchId != eventData.pointerId)
        {
            return;
        }
        if (DragingImgView.HasInstance)
        {
            // The screen point is turned into world space with the main camera and keeps the
            // image's own z, so only x and y follow the pointer.
            var p = Camera.main.ScreenToWorldPoint(eventData.position);
            p.z = DragingImgView.Instance.transform.position.z;
            DragingImgView.Instance.SetPosition(p);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isTouchDown || _touchId != eventData.pointerId)
        {
            return;
        }
        // The drag state is cleared first, so every exit path below leaves the manager ready for a
        // new drag.
        _isTouchDown = false;
        var t = eventData.pointerDrag.GetComponent<CarGridItemView>();
        Main.Instance.GamingUIView.CarGrid.ShowCombineEffect(t, false);
        DisableDragingImage();

        if (_currentEnter)
        {
            var itemView = _currentEnter.GetComponent<CarGridItemView>();
            var racingView = _currentEnter.GetComponent<RacingAreaView>();
            var trash = _currentEnter.GetComponent<TrashView>();
            if (itemView)
            {
                // Dropping on the source cell itself skips this block and falls to the checks
                // below.
                if (!t || t != itemView)
                {
                    if (itemView.HasCar)
                    {
                        // Cars merge when both are Normal at the same level or when one is
                        // Universal and the other Normal; two Universal cars never merge.
                        if ((itemView.Car.Level == t.Car.Level && itemView.Car.InfoType == CarLevelInfoItemType.Normal && t.Car.InfoType == CarLevelInfoItemType.Normal)
                            || (itemView.Car.InfoType == CarLevelInfoItemType.Universal && t.Car.InfoType == CarLevelInfoItemType.Normal)
                            || (itemView.Car.InfoType == CarLevelInfoItemType.Normal && t.Car.InfoType == CarLevelInfoItemType.Universal))
                        {
                            // Both must be parked and below LastCarLevel; with LastCarLevel 10,
                            // two Normal level-3 cars merge, while two level-10 cars fail here and
                            // are swapped below.
                            if (itemView.Car.CarState == eCarState.Standby && t.Car.CarState == eCarState.Standby
                                && itemView.Car.Level < Main.Instance.GamePlayer.LastCarLevel
                                && t.Car.Level < Main.Instance.GamePlayer.LastCarLevel)
                            {
                                t.IconVType = CarGridItemView.IconVTypeEnum.HiddenIcon;
                                itemView.IconVType = CarGridItemView.IconVTypeEnum.HiddenIcon;
                                // mergeCar is the non-Universal car of the pair, or the dragged
                                // car when both are Normal; it and the target car are passed to
                                // the merge effect.
                                Car mergeCar = null;
                                bool withUniversal = false;
                                if (t.Car.InfoType == CarLevelInfoItemType.Universal)
                                {
                                    mergeCar = itemView.Car;
                                    withUniversal = true;
                                }
                                else if (itemView.Car.InfoType == CarLevelInfoItemType.Universal)
                                {
                                    mergeCar = t.Car;
                                    withUniversal = true;
                                }
                                else
                                {
                                    mergeCar = t.Car;
                                }
                                // The highest car level is read before CompositeCar so the hit
                                // event can tell whether the merge produced a new top car and open
                                // the new car dialog.
                                int oldMaxCarlevel = Main.Instance.GamePlayer.MaxCarLevel;
                                Main.Instance.GamePlayer.CompositeCar(t.Car, itemView.Car);
                                t.RefreshStateByCarState();
                                    // The effect reports stages by string: hit refreshes the
                                    // target cell, plays the experience effect and sound and shows
                                    // the combo effect above two combos; end restores the source
                                    // icon and ghosts the target; finish shows the target
                                    // normally.
                                    Main.Instance.PlayMergeEffect(mergeCar, itemView.Car, withUniversal, e =>
                                    {
                                        if ("hit" == e)
                                        {
                                            Main.Instance.GamingUIView.PlayExpEffect(itemView.transform.position);
                                            itemView.RefreshStateByCarState();
                                        itemView.HoldingEffect = true;
                                            if (Main.Instance.GamePlayer.MaxCarLevel > oldMaxCarlevel)
                                            {
                                                DialogManger.Instance.OpenNewCarshowDialog();
                                            }

                                            Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(1));

                                            if(Main.Instance.ComboCount > 2)
                                            {
                                                if (Main.Instance.ComboEffect)
                                                {
                                                    // Any combo effect still on screen is destroyed
                                                    // first so only one exists, then the new one shows
                                                    // the current combo count.
                                                    GameObject.Destroy(Main.Instance.ComboEffect);
                                                }
                                                Main.Instance.PlayEffect("Effect/ComboEffect/ComboEffect", (go) => 
                                                {
                                                    Main.Instance.ComboEffect = go;
                                                    go.transform.Find("Text").GetComponent<Text>().text = Main.Instance.ComboCount.ToString();
                                                });
                                            }
                                        }
                                        else if ("end" == e)
                                        {
                                            t.IconVType = CarGridItemView.IconVTypeEnum.Normal;
                                            itemView.IconVType = CarGridItemView.IconVTypeEnum.GhostIcon;
                                        itemView.HoldingEffect = false;
                                        }
                                        else if("finish" == e)
                                        {
                                            itemView.IconVType = CarGridItemView.IconVTypeEnum.Normal;
                                        }

                                    }, null);
                                Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null, false);
                                return;
                            }
                        }

                        // When no merge applies, a parked target swaps places with the dragged
                        // car; a target in any other state refuses the drop and the car flies
                        // back.
                        if (itemView.Car.CarState == eCarState.Standby)
                        {
                            Main.Instance.GamePlayer.SwitchCar(t.Car, itemView.Car);
                            t.RefreshStateByCarState();
                            itemView.RefreshStateByCarState();
                            t.CreateFlyBackObj(eventData.position);
                        }
                        else
                        {
                            t.CreateFlyBackObj(eventData.position);
                        }
                    }
                    else
                    {
                        // An empty cell receives the dragged car at its index.
                        Main.Instance.GamePlayer.MoveCar(t.Car, itemView.Index);
                        t.RefreshStateByCarState();
                        itemView.RefreshStateByCarState();
                    }
                    Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null,false);
                    return;
                }
            }
            if (trash)
            {
                // Selling is refused when this is the only car; the drop then goes on to the
                // racing check and the fly-back below.
                if (Main.Instance.GamePlayer.allCarNum > 1)
                {
                    Main.Instance.GamePlayer.DestroyCar(t.Car);
                    t.RefreshStateByCarState();
                    trash.PlayAnimator();
                    Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null, false);
                    return;
                }
                else
                {
                    Debug.Log("最后一辆车不能卖");
                }
            }
            if (racingView)
            {
                // PutCarToTrack reports whether the car was placed; only then is a racing view
                // added for it, otherwise the car flies back.
                if (Main.Instance.GamePlayer.PutCarToTrack(t.Car))
                {
                    Main.Instance.CarGroup.AddRacingCar(t.Car);
                    t.RefreshStateByCarState();
                }
                else
                {
                    t.CreateFlyBackObj(eventData.position);
                }
                Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null, false);
                return;
            }
        }

        // Reached when the drop hit no target or a target refused it: the car returns to its cell
        // and the grid hold highlight is cleared.
        if (t)
            t.CreateFlyBackObj(eventData.position);
        Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null, false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_isTouchDown || _touchId != eventData.pointerId)
        {
            return;
        }
        var t = eventData.pointerEnter.GetComponent<CarGridItemView>();
        var r = eventData.pointerEnter.GetComponent<RacingAreaView>();
        var trash = eventData.pointerEnter.GetComponent<TrashView>();
        // Only cells, the racing area and the trash count as targets; entering anything else, such
        // as an empty area, clears the target and the grid highlight.
        if (t || r || trash)
        {
            if(t)
            {
                Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(t, true);
            }
            _currentEnter = eventData.pointerEnter;
        }
        else
        {
            Main.Instance.GamingUIView.CarGrid.SetHoldForGridItems(null, false);
            _currentEnter = null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var t = eventData.pointerPress.GetComponent<CarGridItemView>();
        // Clicks act only on non-parked cars; parked ones are moved by dragging.
        if (t && t.HasCar && t.Car.CarState != eCarState.Standby)
        {
            if (t.Car.CarState == eCarState.Racing)
            {
                // The racing view's position is read before the car leaves the track, so the
                // fly-back starts where the car was racing.
                var pos = Main.Instance.CarGroup.GetRacingCarView(t.Car).transform.position;
                Main.Instance.GamePlayer.PutCarToParkingSpace(t.Car);
                Main.Instance.CarGroup.RemoveRacingCar(t.Car);
                t.CreateFlyBackObj(pos);
            }

            // This test sees the state after any recall above, so a recalled car's new state
            // decides whether a gift box opens.
            if (t.Car.CarState == eCarState.Package || t.Car.CarState == eCarState.ShopPak)
            {
                t.OpenGiftBox();
            }

            Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(0));
        }
    }
}
