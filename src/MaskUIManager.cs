/*
 * The black half-transparent Image that dims the screen behind dialogs. Each dialog that opens
 * asks for it with EnableMask and gives it back with DisableMask; the mask fades in with the first
 * request and fades out, then hides, when the last one is given back.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MaskUIManager : MonoBehaviour
{
    private static readonly Color _shown = new Color(0f, 0f, 0f, 0.6f);
    private static readonly Color _hidden = new Color(0f, 0f, 0f, 0f);

    private static MaskUIManager _instance;

    private Image _mask;
    private int _requests;

    public static MaskUIManager Instance
    {
        get { return _instance; }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }

    public static MaskUIManager CreateInstance(GameObject target)
    {
        if (!_instance)
        {
            _instance = target.GetComponent<MaskUIManager>();
            if (!_instance)
            {
                _instance = target.AddComponent<MaskUIManager>();
            }
        }
        return _instance;
    }

    /// <summary>
    /// Stretches the object over its canvas and starts it hidden.
    /// </summary>
    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this);
            return;
        }
        RectTransform rect = transform as RectTransform;
        if (!rect)
        {
            rect = gameObject.AddComponent<RectTransform>();
        }
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        _mask = GetComponent<Image>();
        if (!_mask)
        {
            _mask = gameObject.AddComponent<Image>();
        }
        _mask.color = _hidden;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The callback runs when the fade in ends, or at once when the mask is already shown.
    /// </summary>
    public void EnableMask(float fadeTime = 0f, Action callback = null)
    {
        _requests++;
        if (_requests > 1)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        gameObject.SetActive(true);
        fade(_shown, fadeTime, callback);
    }

    /// <summary>
    /// The callback runs when the fade out ends, or at once while other dialogs still hold the mask.
    /// </summary>
    public void DisableMask(float fadeTime = 0f, Action callback = null)
    {
        if (_requests == 0)
        {
            return;
        }
        _requests--;
        if (_requests > 0)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        fade(_hidden, fadeTime, () =>
        {
            gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        });
    }

    void fade(Color to, float fadeTime, Action callback)
    {
        DOTween.Kill(_mask);
        if (fadeTime <= 0f)
        {
            _mask.color = to;
            if (callback != null)
            {
                callback();
            }
            return;
        }
        _mask.DOColor(to, fadeTime).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }
}
