/*
 * Holds inspector settings for a sliding panel and has no behaviour of its own.
 */
using UnityEngine;


public class SlidingUIPanel : MonoBehaviour
{
    public Vector3 VisiblePosition;

    public Vector3 SlideDistance;

    public float SlideTime;

}
