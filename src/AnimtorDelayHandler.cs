/*
 * Holds the Animator of its object back for DelaySeconds after the object appears, so that items
 * shown together can start their animations one after another. The Animator plays from its start
 * when it is let go.
 */
using UnityEngine;

public class AnimtorDelayHandler : MonoBehaviour
{
    public float DelaySeconds = 0;

    private Animator _animator;
    private float _time;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        if (_animator)
        {
            _animator.enabled = false;
        }
    }

    void Update()
    {
        _time += Time.deltaTime;
        if (_time >= DelaySeconds)
        {
            if (_animator)
            {
                _animator.enabled = true;
            }
            enabled = false;
        }
    }
}
