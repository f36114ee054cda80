// Stand-in for NGUI 2.x SpringPanel and SpringPosition: spring an object's localPosition to a target.
using System;
using UnityEngine;

/// <summary>
/// Moves localPosition toward the target each frame by exponential approach (the fraction
/// 1 - e^(-strength * deltaTime) of the remaining distance), snapping and stopping when close.
/// </summary>
public class SpringPosition : MonoBehaviour
{
    Vector3 target;
    float strength;

    void Update()
    {
        if (Step(transform, target, strength))
        {
            enabled = false;
        }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPosition>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    /// <summary>One spring step of t's localPosition toward target; true once it has arrived.</summary>
    internal static bool Step(Transform t, Vector3 target, float strength)
    {
        Vector3 rest = target - t.localPosition;
        float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
        Vector3 next = t.localPosition + rest * k;
        Vector3 left = target - next;
        if (left.x * left.x + left.y * left.y + left.z * left.z < 1e-6f)
        {
            t.localPosition = target;
            return true;
        }
        t.localPosition = next;
        return false;
    }
}

/// <summary>The same spring for a draggable panel.</summary>
public class SpringPanel : MonoBehaviour
{
    Vector3 target;
    float strength;

    void Update()
    {
        if (SpringPosition.Step(transform, target, strength))
        {
            enabled = false;
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
