using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in's state is global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, each time as a fresh program: statics as at start-up, a new
/// data folder (unless kept), a seeded Random, the host's scene table.
/// </summary>
public static class Play
{
    static List<(FieldInfo, object)> initialStatics;

    public static string DataDir { get; private set; }

    /// <summary>A fresh program at the given scene (the first scene by default).</summary>
    public static void Start(string scene = null, bool keepData = false)
    {
        ResetStatics();
        if (!keepData || DataDir == null)
        {
            DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineRuntime.Reset(1);
        Scenes.Register();
        EngineRuntime.LoadSceneNow(scene ?? Scenes.First);
    }

    /// <summary>A fresh program booted from the first scene to the menu's landing screen.</summary>
    public static void ToMenu(bool keepData = false)
    {
        Start(null, keepData);
        Do("wait 1", "send PreRootObject Go", "wait 6");
        Assert.Equal("Menu", EngineRuntime.CurrentScene);
    }

    /// <summary>Runs host commands, as a player's script would.</summary>
    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Assert.True(Commands.Run(line), line);
        }
    }

    public static List<string> Screen()
    {
        return Commands.Screen();
    }

    /// <summary>The save as the next start would read it.</summary>
    public static GameSave Saved()
    {
        return GameSaveContainer.Load().ActiveSave();
    }

    /// <summary>Errors the engine caught and logged (exceptions in game code).</summary>
    public static List<string> Errors()
    {
        return EngineRuntime.Log.Where(l => l.StartsWith("Error:")).ToList();
    }

    /// <summary>
    /// Puts every static field of the game's and the stand-ins' own types back to its start-up
    /// value (collections held in read-only fields are emptied), as a new process would have them.
    /// </summary>
    static void ResetStatics()
    {
        if (initialStatics == null)
        {
            initialStatics = new List<(FieldInfo, object)>();
            foreach (Type type in typeof(GameSave).Assembly.GetTypes())
            {
                if (type.Namespace == "UnityEngine" || type.ContainsGenericParameters || type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral)
                    {
                        initialStatics.Add((field, field.GetValue(null)));
                    }
                }
            }
        }
        foreach ((FieldInfo field, object value) in initialStatics)
        {
            if (!field.IsInitOnly)
            {
                field.SetValue(null, value);
            }
            else if (value is IList list)
            {
                list.Clear();
            }
            else if (value is IDictionary dictionary)
            {
                dictionary.Clear();
            }
        }
    }
}
