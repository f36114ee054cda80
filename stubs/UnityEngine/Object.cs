// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value;

        public static implicit operator bool(Object o) => o != null;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Removes the object (a component, or a game object with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineRuntime.QueueDestroy(obj);

        /// <summary>Removes the object now.</summary>
        public static void DestroyImmediate(Object obj) => EngineRuntime.DestroyNow(obj);

        /// <summary>Keeps the root game object of obj alive across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                Transform root = go.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                root.gameObject.dontDestroyOnLoad = true;
            }
        }

        /// <summary>
        /// Clones a game object's whole hierarchy (or a component's game object, returning the matching component).
        /// The clone is a live scene object named "name(Clone)".
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                return Cloner.Clone(original, null, null);
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Instantiate, then place the clone's root at position with rotation.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return Cloner.Clone(original, position, rotation);
        }
    }

    /// <summary>An object in the scene (or in a prefab asset): a name, a layer, components and a transform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        internal bool wiringCreated;

        public int layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            EngineRuntime.RegisterObject(this);
            AddComponentInternal(typeof(Transform), false);
        }

        /// <summary>Builds an object without registering it (for clones, registered by the cloner).</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            AddComponentInternal(typeof(Transform), false);
        }

        public Transform transform => (Transform)components[0];

        public Renderer renderer => GetComponent<Renderer>();

        public bool activeSelf => activeFlag;

        public bool active
        {
            get => activeFlag;
            set
            {
                activeFlag = value;
                if (value)
                {
                    EngineRuntime.AwakeTree(this);
                }
            }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Sets the active state of this object and of all its descendants.</summary>
        public void SetActiveRecursively(bool state)
        {
            SetActiveTree(transform, state);
            if (state)
            {
                EngineRuntime.AwakeTree(this);
            }
        }

        static void SetActiveTree(Transform t, bool state)
        {
            t.gameObject.activeFlag = state;
            foreach (Transform child in t.children)
            {
                SetActiveTree(child, state);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        internal Component AddComponentInternal(Type componentType, bool awake)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type.");
            }
            if (componentType == typeof(Transform) && components.Count > 0)
            {
                return transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.type != null && GetComponent(req.type) == null)
                {
                    AddComponentInternal(req.type, awake);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            if (awake)
            {
                EngineRuntime.ComponentAdded(c);
            }
            return c;
        }

        /// <summary>The first component assignable to T (classes or interfaces), or null.</summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        /// <summary>Components of type T on this object and its descendants (active ones unless includeInactive).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(transform, includeInactive, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children)
            {
                CollectInChildren(child, includeInactive, result);
            }
        }

        /// <summary>
        /// Calls the named method on every MonoBehaviour of this object that has it (with the argument when the
        /// method takes one). Logs an error when none has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    received |= EngineRuntime.InvokeMessage(mb, methodName, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>An active scene object with that name, or a path "a/b" below an active object named "a".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineRuntime.SceneObjects())
            {
                if (go.name != parts[0] || (rooted && go.transform.parent != null) || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.FindDirect(parts[i]);
                }
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    /// <summary>Base of everything attached to a game object.</summary>
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public Camera camera => GetComponent<Camera>();

        internal override string GetName() => owner is null ? "" : owner.name;

        internal override void SetName(string value)
        {
            if (!(owner is null))
            {
                owner.name = value;
            }
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>A component that can be enabled or disabled.</summary>
    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }
    }

    /// <summary>
    /// Base of the game's scripts. The runtime calls Awake, Start, Update, LateUpdate, OnTriggerEnter and
    /// OnTriggerExit by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Starts a coroutine; it runs to its first yield at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineRuntime.StartCoroutine(this, routine);

        public void StopAllCoroutines() => EngineRuntime.StopCoroutines(this);
    }

    /// <summary>
    /// Position, rotation and scale, local to the parent. World position = parent world position +
    /// parent rotation * (parent scale * local position).
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRot.eulerAngles;
            set => localRot = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        internal Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>World scale (rotation ignored).</summary>
        internal Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 inParent = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        /// <summary>The parent; setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                for (Transform t = value; t != null; t = t.parentTransform)
                {
                    if (t == this)
                    {
                        Debug.LogError("Cannot make " + name + " a child of itself or of its own descendant.");
                        return;
                    }
                }
                Vector3 worldPos = position;
                Quaternion worldRot = rotation;
                Vector3 worldScale = lossyScale;
                SetParentRaw(value);
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                if (value != null && gameObject.activeInHierarchy)
                {
                    EngineRuntime.AwakeTree(gameObject);
                }
            }
        }

        /// <summary>Re-links the hierarchy without touching the local values.</summary>
        internal void SetParentRaw(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A direct child with that name (active or not), or a path "a/b"; null when missing.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.FindDirect(part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string name) => Find(name);

        internal Transform FindDirect(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.name == childName && !child.destroyed)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>Enumerates the direct children.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
