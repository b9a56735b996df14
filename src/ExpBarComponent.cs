/*
 * Shows the player's level and how far experience has progressed within the current level on a
 * slider, either jumping to the new fill or easing toward it frame by frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpBarComponent : MonoBehaviour
{
    public Text levelText;
    public Text ExpText;

    public Slider SliderBar;

    public float FadeSpeed = 0.1f;
    public float FadeStepLimit = 0.05f;

    private bool _isFading;
    private float _targetPerValue;

    public void UpdateExp( int addExp , bool fading ) {
        Vector2 expRange = Main.Instance.GamePlayer.ExperienceRange;
        int step = (int)Mathf.Abs( expRange.y - expRange.x );

        levelText.text = Main.Instance.GamePlayer.PlayerLevel.ToString();
        float expInLevel = Main.Instance.GamePlayer.Experience - expRange.x;
        ExpText.text = string.Empty;

        // Fill fraction within the level: range (100, 300) with Experience 150 gives step 200, and
        // 50/200 = 0.25.
        _targetPerValue = expInLevel / step;

        if (fading)
        {
            if (!SliderBar.value.Equals(_targetPerValue) && !_isFading)
            {
                _isFading = true;
            }
        }
        else
        {
            SliderBar.value = _targetPerValue;
            _isFading = false;
        }
    }

    public void UpdateExp( int addExp ) {
        UpdateExp(addExp, true);
    }

    void Update()
    {
        if (_isFading) {
            // Moves a FadeSpeed share of the remaining gap each frame, so with 0.1 the bar goes 0,
            // 0.025, 0.0475 and onward toward 0.25.
            SliderBar.value += (_targetPerValue - SliderBar.value) * FadeSpeed;

            // Snaps once within FadeStepLimit below the target; if the target is below the current
            // value, the test already holds and the bar jumps.
            if (SliderBar.value + FadeStepLimit >= _targetPerValue)
            {
                SliderBar.value = _targetPerValue;
                _isFading = false;
            }
        }
    }
}
