// Stand-in for NGUI 2.x tweening: UITweener and TweenAlpha/TweenColor/TweenPosition/TweenScale/TweenRotation.
using System;
using UnityEngine;

/// <summary>
/// Base of the tweens: advances by Time.deltaTime over duration seconds and applies the eased factor.
/// Once stops at the end, Loop starts over, PingPong runs back and forth.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;

    public Style style = Style.Once;

    public float duration = 1f;

    float mFactor;
    float mDirection = 1f;

    void Update()
    {
        mFactor += mDirection * Time.deltaTime / duration;
        if (style == Style.Loop)
        {
            mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mDirection = -1f;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mDirection = 1f;
            }
        }
        else if (mFactor >= 1f)
        {
            // A finished Once tween only clamps and disables itself in this stub, whereas NGUI's
            // UITweener also notifies its finish listeners (onFinished and the eventReceiver's
            // callWhenFinished) at this point.
            mFactor = 1f;
            enabled = false;
        }
        Sample(Ease(mFactor));
    }

    float Ease(float f)
    {
        switch (method)
        {
            case Method.EaseIn: return 1f - (float)Math.Cos(f * Math.PI / 2);
            case Method.EaseOut: return (float)Math.Sin(f * Math.PI / 2);
            case Method.EaseInOut: return (1f - (float)Math.Cos(f * Math.PI)) / 2f;
            default: return f;
        }
    }

    /// <summary>Applies the tweened value at factor f (0 = from, 1 = to).</summary>
    protected abstract void Sample(float f);

    /// <summary>Gets or adds the tweener on go and restarts it; a duration of 0 applies the end value at once.</summary>
    protected static T Begin<T>(GameObject go, float duration, Action<T> setFromTo) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        setFromTo(tween);
        tween.duration = duration;
        tween.mFactor = 0f;
        tween.mDirection = 1f;
        if (duration <= 0f)
        {
            tween.Sample(1f);
            tween.enabled = false;
        }
        else
        {
            tween.enabled = true;
        }
        return tween;
    }
}

/// <summary>Tweens the alpha of the widgets on its object.</summary>
public class TweenAlpha : UITweener
{
    float from;
    float to;

    protected override void Sample(float f)
    {
        foreach (UIWidget w in GetComponents<UIWidget>())
        {
            w.alpha = from + (to - from) * f;
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        return Begin<TweenAlpha>(go, duration, t =>
        {
            UIWidget w = go.GetComponent<UIWidget>();
            t.from = w != null ? w.alpha : 1f;
            t.to = alpha;
        });
    }
}

/// <summary>Tweens the colour of the widgets on its object.</summary>
public class TweenColor : UITweener
{
    Color from;
    Color to;

    protected override void Sample(float f)
    {
        foreach (UIWidget w in GetComponents<UIWidget>())
        {
            w.color = Color.Lerp(from, to, f);
        }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        return Begin<TweenColor>(go, duration, t =>
        {
            UIWidget w = go.GetComponent<UIWidget>();
            t.from = w != null ? w.color : color;
            t.to = color;
        });
    }
}

/// <summary>Tweens localPosition.</summary>
public class TweenPosition : UITweener
{
    Vector3 from;
    Vector3 to;

    protected override void Sample(float f)
    {
        transform.localPosition = from + (to - from) * f;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        return Begin<TweenPosition>(go, duration, t =>
        {
            t.from = go.transform.localPosition;
            t.to = pos;
        });
    }
}

/// <summary>Tweens localScale.</summary>
public class TweenScale : UITweener
{
    Vector3 from;
    Vector3 to;

    protected override void Sample(float f)
    {
        transform.localScale = from + (to - from) * f;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        return Begin<TweenScale>(go, duration, t =>
        {
            t.from = go.transform.localScale;
            t.to = scale;
        });
    }
}

/// <summary>Tweens localRotation along the shorter arc.</summary>
public class TweenRotation : UITweener
{
    Quaternion from;
    Quaternion to;

    protected override void Sample(float f)
    {
        transform.localRotation = Slerp(from, to, f);
    }

    /// <summary>Spherical interpolation of unit quaternions along the shorter arc.</summary>
    static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        double sign = 1;
        if (dot < 0)
        {
            dot = -dot;
            sign = -1;
        }
        double wa = 1 - t;
        double wb = t;
        if (dot < 0.9995)
        {
            double angle = Math.Acos(dot);
            double sin = Math.Sin(angle);
            wa = Math.Sin((1 - t) * angle) / sin;
            wb = Math.Sin(t * angle) / sin;
        }
        wb *= sign;
        Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y),
            (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
        double length = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new Quaternion((float)(q.x / length), (float)(q.y / length), (float)(q.z / length), (float)(q.w / length));
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        return Begin<TweenRotation>(go, duration, t =>
        {
            t.from = go.transform.localRotation;
            t.to = rot;
        });
    }
}
