// Stand-in for the Unity engine (UnityEngine): Collider, BoxCollider, MeshCollider and Physics (rays and trigger enter/exit).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of the colliders.</summary>
    public class Collider : Component
    {
        static int serials;
        internal readonly int serial = ++serials;

        /// <summary>The world-space axis-aligned box, when this collider has one.</summary>
        internal virtual bool GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }
    }

    /// <summary>A box (centre and size in local space), scaled by the world scale, rotation ignored.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(scale, center);
            Vector3 s = Vector3.Scale(scale, size);
            Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            min = c - half;
            max = c + half;
            return true;
        }
    }

    /// <summary>Holds a mesh; takes no part in rays or triggers.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>Rays against the boxes of active scene colliders, and trigger messages.</summary>
    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Every collider box the ray enters within distance (a ray starting inside a box does not hit it).</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask = -1)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return hits.ToArray();
            }
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.GetBox(out Vector3 min, out Vector3 max))
                {
                    continue;
                }
                if (Enter(origin, dir, min, max, out float t) && t <= distance)
                {
                    hits.Add(new RaycastHit { hitCollider = c, hitDistance = t });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>True when the ray hits any collider within distance.</summary>
        public static bool Raycast(Ray ray, float distance, int layerMask) => RaycastAll(ray.origin, ray.direction, distance, layerMask).Length > 0;

        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
        {
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                    {
                        enter = 0;
                        return false;
                    }
                    continue;
                }
                double t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            enter = (float)tMin;
            return tMin <= tMax && tMin >= 0;
        }

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in EngineRuntime.SceneObjects())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.components.OfType<Collider>().Where(c => !c.destroyed));
                }
            }
            return list;
        }

        /// <summary>
        /// Sends OnTriggerEnter(Collider other) to both objects of each pair of boxes that began to overlap, and
        /// OnTriggerExit to the live, active side of each pair that stopped (or whose other side went away).
        /// Colliders of one object, or of an object and its ancestor, do not pair.
        /// </summary>
        internal static void StepTriggers()
        {
            var boxes = new List<(Collider c, Vector3 min, Vector3 max)>();
            foreach (Collider c in ActiveColliders())
            {
                if (c.GetBox(out Vector3 min, out Vector3 max))
                {
                    boxes.Add((c, min, max));
                }
            }
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var a = boxes[i];
                    var b = boxes[j];
                    if (Related(a.c.transform, b.c.transform) || !Overlap(a.min, a.max, b.min, b.max))
                    {
                        continue;
                    }
                    var key = a.c.serial < b.c.serial ? (a.c, b.c) : (b.c, a.c);
                    now.Add(key);
                    if (!touching.Contains(key))
                    {
                        entered.Add(key);
                    }
                }
            }
            var exited = touching.Where(k => !now.Contains(k)).OrderBy(k => k.Item1.serial).ThenBy(k => k.Item2.serial).ToList();
            touching = now;
            foreach ((Collider a, Collider b) in exited)
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
            foreach ((Collider a, Collider b) in entered)
            {
                Send(a, "OnTriggerEnter", b);
                Send(b, "OnTriggerEnter", a);
            }
        }

        static bool Related(Transform a, Transform b)
        {
            for (Transform t = a; t != null; t = t.parent)
            {
                if (t == b)
                {
                    return true;
                }
            }
            for (Transform t = b.parent; t != null; t = t.parent)
            {
                if (t == a)
                {
                    return true;
                }
            }
            return false;
        }

        static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
        {
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        static void Send(Collider to, string message, Collider other)
        {
            if (to == null || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in to.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    EngineRuntime.InvokeMessage(mb, message, other);
                }
            }
        }

        internal static void Clear() => touching.Clear();
    }
}
