using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the console host does (same scenes, same prefab files) with a fresh process
/// state and a preferences file of the test's own, and drives it by taps, swipes and waits.
/// </summary>
public static class Game
{
    public static readonly List<string> Errors = new List<string>();

    static Game()
    {
        UnityEngine.Debug.onLog += (type, text) =>
        {
            if (type == LogType.Exception)
            {
                Errors.Add(text);
            }
        };
    }

    public static string NewPrefsFile()
    {
        return Path.Combine(Path.GetTempPath(), "er-prefs-" + Guid.NewGuid().ToString("N") + ".json");
    }

    static readonly List<KeyValuePair<FieldInfo, object>> sInitialStatics = new List<KeyValuePair<FieldInfo, object>>();

    // The statics of the game's scripts and of the plug-in stand-ins as a new process has them,
    // kept before any test runs (a type initializer cannot be run again).
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void KeepInitialStatics()
    {
        foreach (Assembly assembly in new[] { typeof(User).Assembly, typeof(AndroidBridge).Assembly })
        {
            foreach (Type t in assembly.GetTypes())
            {
                if (t.Namespace == "UnityEngine" || t.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        sInitialStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                    }
                }
            }
        }
    }

    // A new start of the program: statics as a new process has them, the engine emptied, the
    // scenes registered and the first scene loaded.
    public static void Launch(string prefsFile = null)
    {
        Host.Reset();
        foreach (KeyValuePair<FieldInfo, object> p in sInitialStatics)
        {
            p.Key.SetValue(null, p.Value is Array ? ((Array)p.Value).Clone() : p.Value);
        }
        UnityEngine.Random.seed = 1;
        PlayerPrefs.path = prefsFile ?? NewPrefsFile();
        Errors.Clear();
        Scenes.Register();
        Host.Start();
    }

    // Launches and waits for the title screen.
    public static void ToTitle(string prefsFile = null)
    {
        Launch(prefsFile);
        RunUntil(() => HostView.Targets("GuiTitle").Count > 0, 15);
    }

    // Launches, taps the title and waits for home.
    public static void ToHome(string prefsFile = null)
    {
        ToTitle(prefsFile);
        Tap("GuiTitle");
        RunUntil(() => UiManager.HasScreen("GuiHome"), 3);
    }

    public static void RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds && !condition(); t += Host.frameTime)
        {
            Host.Frame();
        }
        Assert.True(condition(), "condition not met within " + maxSeconds + " s");
    }

    // Taps a button (by its button name or object name, the n-th match) and lets its delayed
    // action run.
    public static void Tap(string name, int n = 1)
    {
        List<GameObject> targets = HostView.Targets(name);
        Assert.True(targets.Count >= n, "nothing to tap named " + name);
        Host.Tap(targets[n - 1]);
        Host.Run(0.6f);
    }

    public static void Answer(string label)
    {
        Assert.True(AndroidBridge.ClickAlertButton(label), "no open alert with " + label);
        Host.Run(0.6f);
    }

    public static string Text(string objectPath)
    {
        foreach (string line in HostView.Texts())
        {
            if (line.StartsWith(objectPath + ": ") || line.Contains("/" + objectPath + ": "))
            {
                return line.Substring(line.IndexOf(": ") + 2);
            }
        }
        return null;
    }
}
