using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Registers the scene table, loads the first scene (or the one
/// named) and runs the commands of a script file or standard input, one per line.
/// </summary>
public static class Program
{
    /// <summary><c>dotnet run --project host [scene] [script]</c></summary>
    public static int Main(string[] args)
    {
        Scenes.Register();
        string scene = Scenes.First;
        TextReader script = Console.In;
        foreach (string arg in args)
        {
            if (Array.IndexOf(Scenes.Names, arg) >= 0)
            {
                scene = arg;
            }
            else if (File.Exists(arg))
            {
                script = File.OpenText(arg);
            }
            else
            {
                Console.WriteLine("no scene or script file named " + arg);
                return 1;
            }
        }

        EngineRuntime.Reset();
        EngineRuntime.SceneLoaded += name => Console.WriteLine("[scene] " + name);
        EngineRuntime.LoadSceneNow(scene);

        string line;
        while ((line = script.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            if (!Commands.Run(line))
            {
                break;
            }
        }
        // The engine writes PlayerPrefs when the application quits.
        PlayerPrefs.Save();
        return 0;
    }
}

/// <summary>
/// The host's commands: a player's input (taps, presses, the move axis, touches, alert answers),
/// time passing, and reading the screen. Each prints what it could not do as one line.
/// </summary>
public static class Commands
{
    static float touchX;
    static float touchY;

    /// <summary>Runs one command line; false for quit.</summary>
    public static bool Run(string line)
    {
        line = line.Trim();
        string[] words = Split(line);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = line.Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "wait":
                    EngineRuntime.Run(Number(words[1]));
                    break;
                case "click":
                    Send(Unquote(rest), "OnClick", null);
                    break;
                case "send":
                    Send(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "press":
                    Press(words[1], words.Skip(2).ToArray());
                    break;
                case "axis":
                    Input.SetAxis(words[1], Number(words[2]));
                    break;
                case "touch":
                    touchX = Number(words[1]);
                    touchY = Number(words[2]);
                    Input.SetTouch(touchX, touchY, true);
                    break;
                case "release":
                    Input.SetTouch(touchX, touchY, false);
                    break;
                case "alert":
                    EtceteraAndroid.AnswerAlert(Unquote(rest));
                    break;
                case "show":
                    foreach (string shown in Screen())
                    {
                        Console.WriteLine(shown);
                    }
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine("missing argument: " + line);
        }
        catch (FormatException)
        {
            Console.WriteLine("bad value: " + line);
        }
        catch (ArgumentException e)
        {
            Console.WriteLine("bad value: " + e.Message);
        }
        return true;
    }

    /// <summary>
    /// What is on screen, in hierarchy order: each active object whose world scale is not (nearly)
    /// zero carrying an enabled label ("label name: text"), sprite ("sprite name: spriteName") or text
    /// mesh ("text name: text") with alpha above 0 (0.001 for a text mesh, where a fade stops) and
    /// something to draw, then the open alert.
    /// </summary>
    public static List<string> Screen()
    {
        var lines = new List<string>();
        foreach (GameObject go in Hierarchy())
        {
            if (!go.activeInHierarchy || !Visible(go))
            {
                continue;
            }
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
            {
                lines.Add("label " + go.name + ": " + label.text);
            }
            UISprite sprite = go.GetComponent<UISprite>();
            if (sprite != null && sprite.enabled && sprite.alpha > 0f && !string.IsNullOrEmpty(sprite.spriteName))
            {
                lines.Add("sprite " + go.name + ": " + sprite.spriteName);
            }
            tk2dTextMesh mesh = go.GetComponent<tk2dTextMesh>();
            if (mesh != null && mesh.enabled && mesh.color.a > 0.001f && !string.IsNullOrEmpty(mesh.text))
            {
                lines.Add("text " + go.name + ": " + mesh.text);
            }
        }
        if (EtceteraAndroid.OpenAlert != null)
        {
            lines.Add("alert " + EtceteraAndroid.OpenAlert);
        }
        return lines;
    }

    /// <summary>
    /// The active object of that name, or of a path "a/b" ending in that name; a visible one before
    /// one scaled to nothing.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        GameObject hidden = null;
        foreach (GameObject go in Hierarchy())
        {
            if (!go.activeInHierarchy || !EndsWith(go.transform, parts))
            {
                continue;
            }
            if (Visible(go))
            {
                return go;
            }
            hidden ??= go;
        }
        return hidden;
    }

    static void Send(string name, string method, string arg)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            Console.WriteLine("no active object named " + name);
            return;
        }
        go.SendMessage(method, arg);
    }

    /// <summary>
    /// A button of the current scene carrying a handler of that type with those field values, wired
    /// by the engine and started (one frame), then clicked; it stays in the scene, as a scene's button does.
    /// </summary>
    static void Press(string typeName, string[] settings)
    {
        Type type = typeof(MenuManager).Assembly.GetType(typeName);
        if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract)
        {
            Console.WriteLine("no handler type named " + typeName);
            return;
        }
        var values = new List<(FieldInfo, object)>();
        foreach (string setting in settings)
        {
            int eq = setting.IndexOf('=');
            FieldInfo field = eq > 0 ? Field(type, setting.Substring(0, eq)) : null;
            if (field == null)
            {
                Console.WriteLine("no field " + setting + " on " + typeName);
                return;
            }
            values.Add((field, Value(field.FieldType, setting.Substring(eq + 1))));
        }
        // Built inactive, so that Awake sees the field values, as when a scene loads.
        GameObject button = new GameObject(typeName);
        button.active = false;
        Component handler = Scenes.Serialized(button.AddComponent(type));
        foreach ((FieldInfo field, object value) in values)
        {
            field.SetValue(handler, value);
        }
        EngineRuntime.Wire(handler);
        button.active = true;
        EngineRuntime.Step();
        button.SendMessage("OnClick");
    }

    /// <summary>A public field, as a scene file sets in the inspector.</summary>
    static FieldInfo Field(Type type, string name)
    {
        return type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
    }

    static object Value(Type type, string text)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type == typeof(bool))
        {
            return bool.Parse(text);
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = Find(text);
            object found = go == null ? null : type == typeof(GameObject) ? go : go.GetComponent(type);
            return found ?? throw new ArgumentException("no active object " + text + " with a " + type.Name);
        }
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Every live object, roots in creation order, each followed by its children.</summary>
    static IEnumerable<GameObject> Hierarchy()
    {
        var stack = new Stack<Transform>(EngineRuntime.AllObjects.Where(go => go.transform.parent == null).Select(go => go.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                stack.Push(t.GetChild(i));
            }
        }
    }

    /// <summary>False when the object's world scale is zero or too small to see (below 0.01) on x or y.</summary>
    static bool Visible(GameObject go)
    {
        float x = 1f;
        float y = 1f;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            x *= t.localScale.x;
            y *= t.localScale.y;
        }
        return Math.Abs(x) >= 0.01f && Math.Abs(y) >= 0.01f;
    }

    static bool EndsWith(Transform t, string[] parts)
    {
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || t.gameObject.name != parts[i])
            {
                return false;
            }
        }
        return true;
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>Words split at spaces; "double quotes" keep a word with spaces together.</summary>
    static string[] Split(string line)
    {
        var words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (line[i] == ' ')
            {
                i++;
                continue;
            }
            int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOf(' ', i);
            end = end < 0 ? line.Length : end + (line[i] == '"' ? 1 : 0);
            words.Add(Unquote(line.Substring(i, end - i)));
            i = end;
        }
        return words.ToArray();
    }

    static string Unquote(string text)
    {
        return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
    }
}
