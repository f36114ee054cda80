// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Input, Screen, Camera, Debug, Gizmos, WWW, meshes, renderers, particles, audio, attributes, KeyCode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Scene loading and the data folder.</summary>
    public static class Application
    {
        /// <summary>Loads the named scene at the end of this frame. An unknown name logs an error.</summary>
        public static void LoadLevel(string name) => EngineRuntime.QueueLoad(name);

        /// <summary>The folder named by GAME_DATA_DIR (default ".gamedata" in the current folder), created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Directory.GetCurrentDirectory(), ".gamedata");
                }
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    /// <summary>Ints and strings by key, kept in PlayerPrefs.json in the data folder (written by Save).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    Reload();
                }
                return values;
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void Save()
        {
            var json = new Dictionary<string, JsonElement>();
            foreach (var pair in Values)
            {
                json[pair.Key] = JsonSerializer.SerializeToElement(pair.Value);
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(json));
        }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            string file = FilePath;
            if (!File.Exists(file))
            {
                return;
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
            }
        }
    }

    public enum KeyCode
    {
        RightArrow = 275,
        LeftArrow = 276,
    }

    /// <summary>Axes and one touch, set by the host.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 touchPosition;
        static bool touchDown;

        /// <summary>For the host: the value GetAxis returns for that axis.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>For the host: the mouse/touch position in screen pixels and whether it is down.</summary>
        public static void SetTouch(float x, float y, bool down)
        {
            touchPosition = new Vector3(x, y, 0f);
            touchDown = down;
        }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetMouseButton(int button) => button == 0 && touchDown;

        public static Vector3 mousePosition => touchPosition;

        internal static void Clear()
        {
            axes.Clear();
            touchPosition = Vector3.zero;
            touchDown = false;
        }
    }

    /// <summary>A fixed 960x640 screen.</summary>
    public static class Screen
    {
        public static int width => 960;
        public static int height => 640;
    }

    /// <summary>An orthographic camera looking along +z from its position; rotation is ignored.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 3.2f;

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public float aspect => rect.width * Screen.width / (rect.height * Screen.height);

        /// <summary>The first enabled camera on an active object, preferring one named "Main Camera".</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineRuntime.SceneObjects())
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled && go.activeInHierarchy)
                    {
                        if (go.name == "Main Camera")
                        {
                            return cam;
                        }
                        first ??= cam;
                    }
                }
                return first;
            }
        }

        public static Camera mainCamera => main;

        float UnitsPerPixel => 2f * orthographicSize / (rect.height * Screen.height);
        float CenterX => (rect.x + rect.width / 2f) * Screen.width;
        float CenterY => (rect.y + rect.height / 2f) * Screen.height;

        /// <summary>Screen pixels (z = distance from the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - CenterX) * UnitsPerPixel, p.y + (position.y - CenterY) * UnitsPerPixel, p.z + position.z);
        }

        /// <summary>A world point to screen pixels (z = distance from the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(CenterX + (position.x - p.x) / UnitsPerPixel, CenterY + (position.y - p.y) / UnitsPerPixel, position.z - p.z);
        }

        /// <summary>A ray from the world point under the screen point, at the camera's depth, toward +z.</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
    }

    /// <summary>Log lines: written to standard output and kept in EngineRuntime.Log.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message == null ? "Null" : message.ToString());

        public static void LogError(object message) => Write("Error: " + (message == null ? "Null" : message.ToString()));

        static void Write(string line)
        {
            Console.Out.WriteLine(line);
            EngineRuntime.Log.Add(line);
        }
    }

    /// <summary>Editor drawing; nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    /// <summary>URL escaping as for form data ('+' for spaces).</summary>
    public sealed class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    /// <summary>Mesh data: vertices, uvs, colours and triangles per sub-mesh.</summary>
    public class Mesh : Object
    {
        readonly List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        /// <summary>All triangles; setting them makes one sub-mesh.</summary>
        public int[] triangles
        {
            get => subMeshes.SelectMany(t => t).ToArray();
            set
            {
                subMeshes.Clear();
                subMeshes.Add(value ?? new int[0]);
            }
        }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                if (value >= 1 && subMeshes.Count > value)
                {
                    subMeshes.RemoveRange(value, subMeshes.Count - value);
                }
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            subMeshes[submesh] = triangles ?? new int[0];
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            triangles = new int[0];
        }

        /// <summary>Nothing to do: bounds are not kept.</summary>
        public void RecalculateBounds()
        {
        }

        /// <summary>Nothing to do: normals are not kept.</summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[0];
    }

    /// <summary>Holds whether it is playing.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Holds clip, volume and playOnAwake; Play sets isPlaying.</summary>
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    /// <summary>Marks a field that the wiring leaves alone.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>AddComponent adds the named component type first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// Marks a stand-in component class that is "art": the wiring may fill a null field of this type with a blank
    /// child object carrying one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PlaceholderAttribute : Attribute
    {
    }
}
