// Stand-in for the Unity engine (UnityEngine): Resources, loading prefab assets from Resources/<path>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Prefab assets read from &lt;app base dir&gt;/Resources/&lt;path&gt;.json, cached per path. An asset is not a scene
    /// object (Find does not see it, it gets no Start/Update, scene loads keep it); Instantiate makes live copies.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        static Dictionary<string, Type> componentTypes;

        /// <summary>The prefab at path, or null when there is no such file.</summary>
        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out GameObject cached) && cached != null)
            {
                return cached;
            }
            // Unity finds the asset among those packed from any project folder named Resources,
            // while this stub reads a .json file under the application's base directory and builds
            // the prefab from it.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var loader = new PrefabLoader("Resources/" + path + ".json");
            EngineRuntime.assetDepth++;
            try
            {
                GameObject root = loader.BuildNode(doc.RootElement, null, Path.GetFileName(path), "");
                cache[path] = root;
                loader.Finish();
                return root;
            }
            catch
            {
                cache.Remove(path);
                throw;
            }
            finally
            {
                EngineRuntime.assetDepth--;
            }
        }

        /// <summary>Does nothing here.</summary>
        public static void UnloadUnusedAssets()
        {
        }

        internal static void Clear()
        {
            foreach (GameObject root in cache.Values)
            {
                if (root != null)
                {
                    EngineRuntime.DestroyNow(root);
                }
            }
            cache.Clear();
        }

        internal static Type ComponentType(string name)
        {
            if (componentTypes == null || !componentTypes.ContainsKey(name))
            {
                componentTypes = new Dictionary<string, Type>();
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .OrderBy(a => a == typeof(Component).Assembly ? 0 : 1);
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type t in types.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        componentTypes.TryAdd(t.FullName, t);
                        componentTypes.TryAdd(t.Name, t);
                    }
                }
            }
            return componentTypes.TryGetValue(name, out Type type) ? type : null;
        }
    }

    /// <summary>Builds one prefab asset tree from its JSON; references are resolved once the whole tree exists.</summary>
    internal sealed class PrefabLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly string file;
        readonly List<GameObject> nodes = new List<GameObject>();
        readonly List<Action> deferred = new List<Action>();
        readonly HashSet<(Component, string)> explicitNulls = new HashSet<(Component, string)>();

        internal PrefabLoader(string file)
        {
            this.file = file;
        }

        Exception Error(string where, string message) => new InvalidDataException(file + ": " + where + ": " + message);

        internal GameObject BuildNode(JsonElement node, GameObject parent, string defaultName, string where)
        {
            if (node.ValueKind != JsonValueKind.Object)
            {
                throw Error(where, "an object is expected");
            }
            string name = defaultName;
            if (node.TryGetProperty("name", out JsonElement n))
            {
                name = n.GetString();
            }
            else if (parent != null)
            {
                throw Error(where, "a child needs a \"name\"");
            }
            where = where.Length == 0 ? name : where + "/" + name;
            var go = new GameObject(name);
            nodes.Add(go);
            if (parent != null)
            {
                go.transform.SetParentRaw(parent.transform);
            }
            foreach (JsonProperty p in node.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name":
                        break;
                    case "position":
                        go.transform.localPosition = (Vector3)Convert(p.Value, typeof(Vector3), where + ".position", null);
                        break;
                    case "scale":
                        go.transform.localScale = (Vector3)Convert(p.Value, typeof(Vector3), where + ".scale", null);
                        break;
                    case "active":
                        go.activeFlag = p.Value.GetBoolean();
                        break;
                    case "layer":
                        go.layer = p.Value.GetInt32();
                        break;
                    case "components":
                        int i = 0;
                        foreach (JsonElement c in p.Value.EnumerateArray())
                        {
                            AddComponent(go, c, where + ".components[" + i++ + "]");
                        }
                        break;
                    case "children":
                        foreach (JsonElement c in p.Value.EnumerateArray())
                        {
                            BuildNode(c, go, null, where);
                        }
                        break;
                    default:
                        throw Error(where, "unknown key \"" + p.Name + "\"");
                }
            }
            return go;
        }

        void AddComponent(GameObject go, JsonElement data, string where)
        {
            if (!data.TryGetProperty("type", out JsonElement typeName) || typeName.ValueKind != JsonValueKind.String)
            {
                throw Error(where, "a component needs a \"type\"");
            }
            Type type = Resources.ComponentType(typeName.GetString());
            if (type == null)
            {
                throw Error(where, "unknown component type \"" + typeName.GetString() + "\"");
            }
            where += " " + type.Name;
            Component comp = go.GetComponent(type) is Transform t ? t : go.AddComponent(type);
            foreach (JsonProperty p in data.EnumerateObject())
            {
                if (p.Name == "type")
                {
                    continue;
                }
                if (p.Value.ValueKind == JsonValueKind.Null)
                {
                    explicitNulls.Add((comp, p.Name));
                }
                SetMember(comp, p.Name, p.Value, where);
            }
        }

        /// <summary>Sets an instance field (public or private, base classes included) or a settable property.</summary>
        void SetMember(object target, string member, JsonElement value, string where)
        {
            where += "." + member;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Members);
                if (f != null && !f.IsInitOnly)
                {
                    Convert(value, f.FieldType, where, v => f.SetValue(target, v));
                    return;
                }
                PropertyInfo p = t.GetProperty(member, Members);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    Convert(value, p.PropertyType, where, v => p.SetValue(target, v));
                    return;
                }
            }
            throw Error(where, "no field or settable property of that name on " + target.GetType().Name);
        }

        /// <summary>Converts a JSON value to the type and hands it to set (later, for references); returns it when known.</summary>
        object Convert(JsonElement el, Type type, string where, Action<object> set)
        {
            object value = ConvertNow(el, type, where, set);
            if (value != Pending)
            {
                set?.Invoke(value);
            }
            return value;
        }

        static readonly object Pending = new object();

        object ConvertNow(JsonElement el, Type type, string where, Action<object> set)
        {
            JsonValueKind kind = el.ValueKind;
            if (kind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                if (type == typeof(string) && kind == JsonValueKind.String)
                {
                    return el.GetString();
                }
                if (type == typeof(bool) && (kind == JsonValueKind.True || kind == JsonValueKind.False))
                {
                    return el.GetBoolean();
                }
                if (type.IsEnum)
                {
                    if (kind == JsonValueKind.Number)
                    {
                        return Enum.ToObject(type, el.GetInt64());
                    }
                    if (kind == JsonValueKind.String)
                    {
                        return Enum.Parse(type, el.GetString());
                    }
                }
                if (type.IsPrimitive && kind == JsonValueKind.Number)
                {
                    if (type == typeof(float) || type == typeof(double))
                    {
                        return System.Convert.ChangeType(el.GetDouble(), type);
                    }
                    return System.Convert.ChangeType(el.GetInt64(), type);
                }
                if (kind == JsonValueKind.Array && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)))
                {
                    float[] f = el.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                    if (type == typeof(Vector2) && f.Length == 2)
                    {
                        return new Vector2(f[0], f[1]);
                    }
                    if (type == typeof(Vector3) && (f.Length == 2 || f.Length == 3))
                    {
                        return new Vector3(f[0], f[1], f.Length == 3 ? f[2] : 0f);
                    }
                    if (type == typeof(Color) && (f.Length == 3 || f.Length == 4))
                    {
                        return new Color(f[0], f[1], f[2], f.Length == 4 ? f[3] : 1f);
                    }
                }
                // A reference here is a string: an object's name within the same prefab or a
                // "Resources:" path. Unity's serialized prefabs instead refer to objects by file
                // and object ids.
                if (typeof(Object).IsAssignableFrom(type) && kind == JsonValueKind.String)
                {
                    string reference = el.GetString();
                    deferred.Add(() => set?.Invoke(Reference(reference, type, where)));
                    return Pending;
                }
                if (kind == JsonValueKind.Array && type.IsArray && type.GetArrayRank() == 1)
                {
                    Type elem = type.GetElementType();
                    Array arr = Array.CreateInstance(elem, el.GetArrayLength());
                    int i = 0;
                    foreach (JsonElement item in el.EnumerateArray())
                    {
                        int index = i++;
                        Convert(item, elem, where + "[" + index + "]", v => arr.SetValue(v, index));
                    }
                    return arr;
                }
                if (kind == JsonValueKind.Array && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type elem = type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(type);
                    int i = 0;
                    foreach (JsonElement item in el.EnumerateArray())
                    {
                        int index = i++;
                        list.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
                        Convert(item, elem, where + "[" + index + "]", v => list[index] = v);
                    }
                    return list;
                }
                if (kind == JsonValueKind.Object && type.IsClass && !typeof(Object).IsAssignableFrom(type)
                    && type.IsDefined(typeof(SerializableAttribute), false))
                {
                    object instance = Activator.CreateInstance(type, true);
                    foreach (JsonProperty p in el.EnumerateObject())
                    {
                        SetMember(instance, p.Name, p.Value, where);
                    }
                    return instance;
                }
            }
            catch (InvalidDataException)
            {
                throw;
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is ArgumentException || e is OverflowException)
            {
                throw Error(where, e.Message);
            }
            throw Error(where, "cannot make a " + type.Name + " from JSON " + kind);
        }

        /// <summary>"Resources:&lt;path&gt;" (another prefab) or the name of an object in this prefab, as the wanted type.</summary>
        object Reference(string reference, Type type, string where)
        {
            GameObject go;
            if (reference.StartsWith("Resources:"))
            {
                go = Resources.Load(reference.Substring("Resources:".Length)) as GameObject;
                if (go == null)
                {
                    throw Error(where, "no prefab " + reference);
                }
            }
            else
            {
                go = nodes.FirstOrDefault(n => n.name == reference);
                if (go == null)
                {
                    throw Error(where, "no object named \"" + reference + "\" in this prefab");
                }
            }
            if (type.IsInstanceOfType(go))
            {
                return go;
            }
            Component c = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            if (c == null)
            {
                throw Error(where, "\"" + reference + "\" has no " + type.Name);
            }
            return c;
        }

        /// <summary>Resolves the references, then wires the tree's null fields.</summary>
        internal void Finish()
        {
            foreach (Action resolve in deferred)
            {
                resolve();
            }
            EngineRuntime.Wire(nodes.SelectMany(n => n.components).ToList(), nodes.ToList(), explicitNulls);
        }
    }
}
