// Stand-in for NGUI 2.x UISlider: holds the slider value.
using UnityEngine;

/// <summary>A slider; its value is kept between 0 and 1.</summary>
[Placeholder]
public class UISlider : MonoBehaviour
{
    float mValue = 1f;

    public float sliderValue
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}
