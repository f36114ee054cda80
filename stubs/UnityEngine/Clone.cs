// Stand-in for the Unity engine (UnityEngine): the deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a game object hierarchy: new objects and components with their instance fields copied; references
    /// into the original hierarchy point at the copies, also inside arrays, lists and [Serializable] instances
    /// (which are copied). Values of other reference types (dictionaries, delegates, ...) are not shared: the
    /// copy keeps what its own constructor made, as the engine does.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var created = new List<GameObject>();
            GameObject root = CopyTree(source, null, map, pairs, created);

            foreach ((Component from, Component to) in pairs)
            {
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    // Every instance field, public or private, is copied here. Unity's Instantiate
                    // copies only serialized fields, so a private field without SerializeField
                    // comes back at its constructor value there but keeps the original's value
                    // here.
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), f.GetValue(to), map));
                    }
                }
            }

            root.name = source.name + "(Clone)";
            Transform rt = root.transform;
            rt.localPos = position ?? source.transform.position;
            rt.localRot = rotation ?? source.transform.rotation;
            rt.localScl = source.transform.localScale;

            foreach (GameObject go in created)
            {
                EngineRuntime.RegisterObject(go);
            }
            EngineRuntime.AwakeTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> created)
        {
            var go = new GameObject(src.name, false) { layer = src.layer, activeFlag = src.activeFlag };
            created.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            Transform st = src.transform, t = go.transform;
            t.localPos = st.localPos;
            t.localRot = st.localRot;
            t.localScl = st.localScl;
            if (parent != null)
            {
                t.SetParentRaw(parent.transform);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.children.ToArray())
            {
                if (!child.destroyed)
                {
                    CopyTree(child.gameObject, go, map, pairs, created);
                }
            }
            return go;
        }

        static object CopyValue(object value, object ownValue, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            // An object reached twice maps to one copy, so shared references and cycles survive
            // the copy. Unity's serialization, without SerializeReference, gives each field its
            // own copy of a plain serializable instance.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            Type type = value.GetType();
            if (value is Array arr && type.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[value] = copy;
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CopyValue(arr.GetValue(i), null, map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, null, map));
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(InstanceFields))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), null, map));
                    }
                }
                return copy;
            }
            return ownValue;
        }
    }
}
