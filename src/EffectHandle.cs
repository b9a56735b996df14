/*
 * Timer and event relay for a spawned effect object. It destroys its GameObject after LifeTime
 * seconds of scaled time, calling OnDestroy first, and passes Dispatch calls on to the assigned
 * callbacks and sound indices to the audio bridge.
 */
using UnityEngine;
using System;

/// <summary>
/// 特效处理类。
/// </summary>
public class EffectHandle : MonoBehaviour
{
    public System.Action OnDestroy;

    public System.Action OnAnimDispatchCEvt;
    public System.Action<string> OnAnimDispatchStrEvt;
    /// <summary>
    /// 特效生命周期（即特效存活时间）。
    /// </summary>
    public float LifeTime = 2.0f;

    float lifeTime;
    bool isDestroyed;

    void Start()
    {
        // The lifetime is copied at Start, so changing LifeTime later does not change the
        // countdown.
        lifeTime = LifeTime;
    }

    public void DispatchCEvt()
    {
        if(null != OnAnimDispatchCEvt)
        {
            OnAnimDispatchCEvt();
        }
    }

    public void DispatchStrEvt(string ins)
    {
        if(null != OnAnimDispatchStrEvt)
        {
            OnAnimDispatchStrEvt(ins);
        }
    }

    public void PlaySoundByIndex(int index)
    {
        Framework.AudioBridge.Play(AudioAssetInfo.GetLoadPathFromIndex(index));
    }

    public void StopSoundByIndex(string ins)
    {
        if (AudioManager.HasInstance)
        {
            // Null, empty or all stops every clip; a value such as 2|5 stops indexes 2 and 5; any
            // other text must parse as one integer.
            if (string.IsNullOrEmpty(ins) || ins.ToLower() == "all")
            {
                AudioManager.Instance.StopAllAC();
            }
            else if (ins.Contains("|"))
            {
                var t = ins.Split('|');
                for (int i = 0; i < t.Length; i++)
                {
                    AudioManager.Instance.Stop(AudioAssetInfo.GetLoadPathFromIndex(int.Parse(t[i])));
                }
            }
            else
            {
                AudioManager.Instance.Stop(AudioAssetInfo.GetLoadPathFromIndex(int.Parse(ins)));
            }
        }
        
    }

    void Update()
    {
        if(isDestroyed)
        {
            return;
        }
        lifeTime -= Time.deltaTime;

        if (lifeTime <= 0)
        {
            if (null != OnDestroy)
            {
                OnDestroy();
            }
            UnityEngine.GameObject.Destroy(gameObject);
            // The flag stops further countdown and callbacks once destruction has been requested.
            isDestroyed = true;
        }
    }
}
