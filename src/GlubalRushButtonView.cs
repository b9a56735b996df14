/*
 * Drives the speed-up button. A click starts a global rush buff, through a rewarded ad when the
 * SDK manager exists. Each frame the view polls the car manager for that buff and shows its
 * remaining time. While the timer is shown the button is not interactable, so a second buff isn't
 * started until the current one is dead.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using System;
public class GlubalRushButtonView : MonoBehaviour
{
    public Button button;
    public Text timer;
    public Image background;
    Car ca;
    bool ishiden = false;
    TimeSpan timeUnit;
    Animator anim;
    private int ax;

    GlobalBuffComponent _currentBuff;
    private bool _isTimerVisible;

    private void Awake()
    {
        // Each reference falls back to a child lookup when not assigned in the Inspector. Timer is
        // searched under background, so background must resolve first.
        if (!button)
        {
            button = transform.Find("SpeedUpBtn").GetComponent<Button>();
        }

        if (!background)
        {
            background = transform.Find("SpeedBackground").GetComponent<Image>();
        }

        if (!timer)
        {
            timer = background.transform.Find("SpeedTime").GetComponent<Text>();
        }

        SetTimerVisible( false );

        anim = this.gameObject.GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // Paired with OnDisable so the listener is not added twice across enable cycles.
        button.onClick.AddListener(_onClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(_onClick);
    }
   
    private void _onClick()
    {
        if (!_updateCondition())
        {
            return;
        }

        if (_currentBuff == null)
        {
            _currentBuff = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff");
        }

        // Creates a buff only when none exists; if the ad request fails, a warning is logged and
        // nothing is created.
        if (_currentBuff == null)
        {
            if (SDKManager.HasInstance)
            {
                SDKManager.Instance.RequestAd(SDKManager.AdPlaceEnum.DoubleSpeed, () =>
                {
                    _createBuff();
                }, () =>
                {
                    Debug.LogWarning("** 广告获取失败");
                });
            }
            else
            {
                _createBuff();
            }
        }

        // Runs on every click that passes the condition check, whether or not a buff was created.
        anim.Play("SpeedUpBtn", 0, 0);
    }

    void _createBuff()
    {
        _currentBuff = new GlobalRushBuff();
        Main.Instance.GamePlayer.CarMgr.AddGlobalBuffComponent(_currentBuff);

        ResourcesLoadBridge.LoadPrefab(Main.Instance.ConfigMgr.GetConfig<GameInfo>().DoubleSpeedViewAssetPath, (prefab, objs) =>
        {
            if (prefab)
            {
                prefab.transform.SetParent(Main.Instance.TopCanvas.transform, false);
            }
        });
    }

    private void Update()
    {
        if (!_updateCondition())
        {
            return;
        }

        if (_currentBuff == null)
        {
            _currentBuff = Main.Instance.GamePlayer.CarMgr.GetGlobalBuff("GlobalRushBuff");
        }

        if (_currentBuff == null || _currentBuff.Dead)
        {
            if (_isTimerVisible)
            {
                SetTimerVisible(false);
            }

            // A dead buff is dropped so that the next frame searches the car manager again for a
            // new one.
            if ( _currentBuff != null && _currentBuff.Dead )
            {
                _currentBuff = null;
            }

            return;
        }

        if (!_isTimerVisible)
        {
            SetTimerVisible(true);
        }

         timer.text = TimerShortUnit((int)_currentBuff.Survive);
    }

    private bool _updateCondition()
    {
        return Main.Instance != null && Main.Instance.GamePlayer != null && Main.Instance.GamePlayer.CarMgr != null;
    }

    string TimerUnit(int second)
    {
        long d = second / (3600 * 24);
        second = second % (3600 * 24);
        long h = second / 3600;
        second = second % 3600;
        long m = second / 60;
        second = second % 60;

        if (d > 0)
        {
            return string.Format("{0}天,{1}小时,{2}分,{3}秒", d, h, m, second);
        }
        else
        {
            return string.Format("{0}小时,{1}分,{2}秒", h, m, second);
        }
    }

    string TimerShortUnit(int second)
    {
        // Hours are discarded: 125 seconds shows 2:05, and 3725 seconds also shows 2:05.
        second = second % 3600;
        long m = second / 60;
        second = second % 60;
        return string.Format("{0}:{1:00}", m, second);
    }

    void SetTimerVisible( bool visible )
    {
        // The flag lets Update toggle visibility only when it changes rather than every frame.
        _isTimerVisible = visible;
        timer.gameObject.SetActive( _isTimerVisible );
        background.gameObject.SetActive( _isTimerVisible );
        button.interactable = !_isTimerVisible;
    }
}
