// Stand-in for iTween: MoveBy/MoveTo/RotateBy/ScaleBy/ScaleTo/ValueTo tweens driven by Hashtable arguments.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween, a component added to the target per call. Arguments: "time" (default 1), "delay",
/// "easetype" (EaseType or its name; default Defaults.easeType), "looptype" (none, loop = restart from the
/// start, pingPong = back and forth), "amount" / "x" (MoveBy, RotateBy, ScaleBy), "scale" (ScaleTo),
/// "from"/"to" (ValueTo: float or Color) and "onupdate" (ValueTo: method sent the current value each frame).
/// MoveBy moves localPosition, MoveTo the world position, RotateBy turns localEulerAngles by amount full
/// turns, ScaleBy multiplies localScale, ScaleTo sets it. Start values are taken when the delay is over.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub has only six ease types, far fewer than iTween's, so a name such as easeOutExpo or
    /// spring makes Enum.Parse throw here.
    /// </summary>
    public enum EaseType { linear, easeInSine, easeOutSine, easeInCubic, easeOutCubic, easeInOutCubic }

    public enum LoopType { none, loop, pingPong }

    public static class Defaults
    {
        /// <summary>
        /// The default ease here is linear, unlike iTween, whose Defaults.easeType is easeOutExpo.
        /// </summary>
        public static EaseType easeType = EaseType.linear;
    }

    enum Kind { MoveBy, MoveTo, RotateBy, ScaleBy, ScaleTo, ValueTo }

    Kind kind;
    float time;
    float delay;
    EaseType ease;
    LoopType loop;
    Vector3 amount;
    Vector3 start;
    Vector3 end;
    object from;
    object to;
    string onUpdate;

    float elapsed;
    bool begun;
    float applied;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveBy, args);
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.MoveBy, Hash("amount", amount, "time", time));
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.MoveTo, Hash("position", position, "time", time));
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.RotateBy, args);
    }

    public static void ScaleBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ScaleBy, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.ScaleTo, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ScaleTo, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ValueTo, args);
    }

    /// <summary>Stops and removes every tween on the target.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.ease = args.ContainsKey("easetype") ? ParseEnum<EaseType>(args["easetype"]) : Defaults.easeType;
        tween.loop = args.ContainsKey("looptype") ? ParseEnum<LoopType>(args["looptype"]) : LoopType.none;
        if (args.ContainsKey("amount"))
        {
            tween.amount = (Vector3)args["amount"];
        }
        if (args.ContainsKey("x"))
        {
            tween.amount = new Vector3(Convert.ToSingle(args["x"]), tween.amount.y, tween.amount.z);
        }
        if (args.ContainsKey("position"))
        {
            tween.end = (Vector3)args["position"];
        }
        if (args.ContainsKey("scale"))
        {
            tween.end = (Vector3)args["scale"];
        }
        tween.from = args["from"];
        tween.to = args["to"];
        // This stub ignores oncomplete, onstart and the other callback keys, unlike iTween, which
        // sends them.
        tween.onUpdate = args["onupdate"] as string;
    }

    static T ParseEnum<T>(object value) where T : struct
    {
        return value is T ? (T)value : (T)Enum.Parse(typeof(T), value.ToString(), true);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!begun)
        {
            Begin();
            begun = true;
        }
        float t = time > 0f ? (elapsed - delay) / time : 1f;
        bool done = false;
        if (loop == LoopType.none)
        {
            done = t >= 1f;
            t = Math.Min(t, 1f);
        }
        else
        {
            int cycle = (int)Math.Floor(t);
            t -= cycle;
            if (loop == LoopType.pingPong && cycle % 2 == 1)
            {
                t = 1f - t;
            }
        }
        Apply(Ease(ease, t));
        if (done)
        {
            enabled = false;
            Destroy(this);
        }
    }

    void Begin()
    {
        if (kind == Kind.MoveTo)
        {
            start = transform.position;
        }
        else if (kind == Kind.ScaleTo)
        {
            start = transform.localScale;
        }
        else if (kind == Kind.ScaleBy)
        {
            start = transform.localScale;
            end = new Vector3(start.x * amount.x, start.y * amount.y, start.z * amount.z);
        }
    }

    /// <summary>Sets the tweened value at eased progress f (0 = start, 1 = end).</summary>
    void Apply(float f)
    {
        switch (kind)
        {
            case Kind.MoveBy:
                // Applied as a change since the last frame, so tweens on one object add up.
                transform.localPosition = transform.localPosition + amount * (f - applied);
                break;
            case Kind.RotateBy:
                transform.localEulerAngles = transform.localEulerAngles + amount * (360f * (f - applied));
                break;
            case Kind.MoveTo:
                transform.position = start + (end - start) * f;
                break;
            case Kind.ScaleBy:
            case Kind.ScaleTo:
                transform.localScale = start + (end - start) * f;
                break;
            // This stub's ValueTo handles only float and Color; iTween also tweens Vector2,
            // Vector3 and Rect, which would throw in Convert.ToSingle here.
            case Kind.ValueTo:
                object value;
                if (from is Color)
                {
                    value = Color.Lerp((Color)from, (Color)to, f);
                }
                else
                {
                    float a = Convert.ToSingle(from);
                    value = a + (Convert.ToSingle(to) - a) * f;
                }
                if (onUpdate != null)
                {
                    gameObject.SendMessage(onUpdate, value);
                }
                break;
        }
        applied = f;
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
            default: return t;
        }
    }
}
