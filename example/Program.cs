/*
 * Runs the game from a console: it reads the command-line options, registers the scenes, routes
 * host and bridge events to printed lines, starts the host and runs one frame, then executes one
 * command per input line until the host asks to quit or input ends. Input commands (tap, swipe,
 * touch, back, answer) act on the game and then advance game time by a fixed amount. Print
 * commands read state through HostView. HostView walks Host.objects and uses reflection to find
 * tappable objects and their button names, and both tap and buttons use that same test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The console host: plays the engine's part for the game. It loads the scenes, runs the frame
/// loop in game time and takes the player's input as commands, one a line (see README.md), and
/// prints what the screen would show as text.
/// </summary>
public static class Program
{
    /// <summary>
    /// The options are read before Scenes.Register and Host.Start, so the prefs path and verbose
    /// logging are set before any scene loads. Unknown arguments, and a trailing "--prefs" with no
    /// value, are ignored. The method always returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
            {
                // The pre-increment consumes the path, so it is not read again as an option.
                PlayerPrefs.path = args[++i];
            }
            else if (args[i] == "--log")
            {
                UnityEngine.Debug.verbose = true;
            }
        }
        Scenes.Register();
        Host.onOpenURL += url => Console.WriteLine("URL opened: " + url);
        Host.onQuit += () => Console.WriteLine("Application.Quit");
        AndroidBridge.onAlertShown += ShowAlert;
        AndroidBridge.onLoadingChanged += text => Console.WriteLine(text == null ? "(loading notice hidden)" : "Loading notice: " + text);
        Host.Start();
        Host.Frame();
        string line;
        // The quit flag is checked before each read, so a command that quits stops any further
        // lines from being read.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped, so a script piped in can hold
            // comment lines.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // With piped input, each command is echoed after "> " so the transcript shows every
            // command above its output.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            // Any exception from a command, such as a FormatException from "wait abc", is printed,
            // and the loop goes on to the next line.
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        // If input ended without a quit, Application.Quit still runs. It is skipped when a quit
        // was already requested, so it is not called twice.
        if (!Host.quitRequested)
        {
            Application.Quit();
        }
        return 0;
    }

    /// <summary>
    /// The array holds the title, the message, then the button labels, so buttons start at index 2.
    /// For {"Quit","Sure?","Yes","No"}, this prints "Alert: Quit - Sure?" followed by "[Yes]" and
    /// "[No]".
    /// </summary>
    static void ShowAlert(string[] alert)
    {
        Console.WriteLine("Alert: " + alert[0] + " - " + alert[1]);
        for (int i = 2; i < alert.Length; i++)
        {
            Console.WriteLine("    [" + alert[i] + "]");
        }
    }

    /// <summary>
    /// Splits the line into at most two parts: the command word and the rest, trimmed. For "tap
    /// Play 2", words[0] is "tap" and rest is "Play 2". Main passes only trimmed, non-empty lines.
    /// </summary>
    public static void Execute(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                // Parsing uses the invariant culture, so "0.5" reads the same whatever the
                // machine's locale is.
                Host.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "tap":
                Tap(rest);
                break;
            case "swipe":
                Swipe(rest);
                // Each input command then advances game time by a fixed amount (0.2 s here, 0.6 s
                // for taps and answers), so the game responds before the next command.
                Host.Run(0.2f);
                break;
            case "touch":
                // Presses at the screen centre for exactly one frame, then releases, then runs 0.2
                // s.
                Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
                Host.SetMouse(center, true);
                Host.Frame();
                Host.SetMouse(center, false);
                Host.Run(0.2f);
                break;
            case "back":
                Host.Back();
                break;
            case "answer":
                if (!AndroidBridge.ClickAlertButton(rest))
                {
                    Console.WriteLine("no open alert has a button '" + rest + "'");
                }
                // Time still advances when no alert button matched.
                Host.Run(0.6f);
                break;
            case "screens":
                Console.WriteLine("Screens: " + string.Join(", ", HostView.Screens()));
                break;
            case "texts":
                PrintLines(HostView.Texts());
                break;
            case "buttons":
                PrintLines(HostView.Buttons());
                break;
            case "gui":
                Console.WriteLine("GUI: " + string.Join("  ", Host.guiLabels));
                break;
            case "stats":
                PrintLines(HostView.RunStats());
                break;
            case "progress":
                PrintLines(HostView.Progress());
                break;
            case "dev":
                // Unhides the debug panel if there is one, then runs a frame so that the printed
                // GUI labels include what the panel draws.
                DebugUI panel = UnityEngine.Object.FindObjectOfType(typeof(DebugUI)) as DebugUI;
                if (panel != null)
                {
                    panel.isHidden = false;
                }
                Host.Frame();
                Console.WriteLine("GUI: " + string.Join("  ", Host.guiLabels));
                break;
            case "quit":
                Application.Quit();
                break;
            case "help":
                Console.WriteLine("commands: wait SECONDS | tap NAME [N] | swipe left|right|up|down [NAME] | touch | back | answer LABEL |"
                    + " screens | texts | buttons | gui | stats | progress | dev | quit");
                break;
            default:
                Console.WriteLine("unknown command '" + words[0] + "' (try help)");
                break;
        }
    }

    static void PrintLines(List<string> lines)
    {
        foreach (string line in lines)
        {
            Console.WriteLine("  " + line);
        }
    }

    /// <summary>
    /// A trailing number picks the Nth match, but only when the whole text is neither a GUI label
    /// nor a target name. For "tap Play 2" with no "Play 2" match, n becomes 2 and the name becomes
    /// "Play". An object named "Level 3" keeps the whole name, with n = 1.
    /// </summary>
    static void Tap(string what)
    {
        int n = 1;
        int space = what.LastIndexOf(' ');
        if (!Host.guiLabels.Contains("[" + what + "]") && HostView.Targets(what).Count == 0
            && space > 0 && int.TryParse(what.Substring(space + 1), out n))
        {
            what = what.Substring(0, space);
        }
        // GUI labels are matched before scene objects, in the bracketed form that Host.guiLabels
        // holds.
        if (Host.guiLabels.Contains("[" + what + "]"))
        {
            Host.ClickGui(what);
            Host.Run(0.6f);
            return;
        }
        List<GameObject> targets = HostView.Targets(what);
        // n counts from 1 in the order HostView.Targets returns: button-name matches first, then
        // object-name matches.
        if (targets.Count < n)
        {
            Console.WriteLine("nothing to tap named '" + what + "'" + (n > 1 ? " (" + n + ")" : string.Empty));
            return;
        }
        Host.Tap(targets[n - 1]);
        Host.Run(0.6f);
    }

    // A swipe, started on the named object if a name follows the direction.
    static void Swipe(string what)
    {
        // Splits the text into the direction and an optional object name. Without a name, the list
        // holds one null, so the swipe gets a null start object.
        string[] words = what.Split(new[] { ' ' }, 2);
        List<GameObject> targets = words.Length > 1 ? HostView.Targets(words[1]) : new List<GameObject> { null };
        Vector2 offset;
        switch (words[0])
        {
            // Offsets are 150 units along one axis; up is positive y.
            case "left": offset = new Vector2(-150, 0); break;
            case "right": offset = new Vector2(150, 0); break;
            case "up": offset = new Vector2(0, 150); break;
            case "down": offset = new Vector2(0, -150); break;
            default: Console.WriteLine("swipe left, right, up or down"); return;
        }
        // This can only be reached when a name was given, since the no-name list always has one
        // element.
        if (targets.Count == 0)
        {
            Console.WriteLine("nothing to swipe named '" + words[1] + "'");
            return;
        }
        Host.Swipe(offset, targets[0]);
    }
}

/// <summary>
/// What the screen would show, read off the game's objects: open screens, visible texts,
/// tappable buttons, the run's stats and the saved progress.
/// </summary>
public static class HostView
{
    /// <summary>
    /// Lists the direct children of the UiManager instance that have a UiScreen component; the list
    /// is empty when there is no UiManager.
    /// </summary>
    public static List<string> Screens()
    {
        List<string> names = new List<string>();
        if (UiManager.sInstance != null)
        {
            foreach (Transform t in UiManager.sInstance.transform)
            {
                if (t.GetComponent<UiScreen>() != null)
                {
                    names.Add(t.name);
                }
            }
        }
        return names;
    }

    /// <summary>
    /// Builds the path from the root down, e.g. "Root/Panel/Label".
    /// </summary>
    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// Includes only active objects whose TextMesh text is not empty.
    /// </summary>
    public static List<string> Texts()
    {
        List<string> texts = new List<string>();
        foreach (GameObject go in Host.objects)
        {
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && go.activeInHierarchy && mesh.text.Length > 0)
            {
                texts.Add(PathOf(go.transform) + ": " + mesh.text);
            }
        }
        return texts;
    }

    /// <summary>
    /// Returns the value of the first string field found, named uiButtonName and then buttonName;
    /// that value may itself be null. Returns null when the component has neither field.
    /// </summary>
    static string ButtonName(Component c)
    {
        foreach (string field in new[] { "uiButtonName", "buttonName" })
        {
            FieldInfo f = c.GetType().GetField(field);
            if (f != null && f.FieldType == typeof(string))
            {
                return (string)f.GetValue(c);
            }
        }
        return null;
    }

    /// <summary>
    /// A disabled collider rules an object out, while having no collider does not. Otherwise the
    /// object needs a MonoBehaviour with an OnMouseDown or OnMouseUp method of any visibility.
    /// </summary>
    static bool Tappable(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        if (collider != null && !collider.enabled)
        {
            return false;
        }
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            Type t = mb.GetType();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (t.GetMethod("OnMouseDown", flags) != null || t.GetMethod("OnMouseUp", flags) != null)
            {
                return true;
            }
        }
        return false;
    }

    // Active objects that take a tap, named by their button name or their object name.
    public static List<GameObject> Targets(string name)
    {
        List<GameObject> byButton = new List<GameObject>();
        List<GameObject> byName = new List<GameObject>();
        foreach (GameObject go in Host.objects)
        {
            if (!go.activeInHierarchy || !Tappable(go))
            {
                continue;
            }
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (ButtonName(mb) == name)
                {
                    byButton.Add(go);
                    break;
                }
            }
            if (go.name == name)
            {
                byName.Add(go);
            }
        }
        byButton.AddRange(byName.FindAll(go => !byButton.Contains(go)));
        return byButton;
    }

    public static List<string> Buttons()
    {
        List<string> list = new List<string>();
        foreach (GameObject go in Host.objects)
        {
            if (go.activeInHierarchy && Tappable(go))
            {
                string button = null;
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    // The first non-null button name wins, even an empty one. An empty or missing
                    // name falls back to the object name.
                    button = button ?? ButtonName(mb);
                }
                list.Add((string.IsNullOrEmpty(button) ? go.name : button) + "  (" + PathOf(go.transform) + ")");
            }
        }
        return list;
    }

    /// <summary>
    /// Returns an empty list when there is no User. The player line appears only when an
    /// ErController exists, and the bag count is 0 without a chunk manager.
    /// </summary>
    public static List<string> RunStats()
    {
        List<string> list = new List<string>();
        if (User.sInstance == null)
        {
            return list;
        }
        GameStats s = User.sInstance.GetGameStats();
        list.Add("running: " + s.IsRunning() + ", distance: " + s.GetDistance().ToString("0.0", CultureInfo.InvariantCulture) + ", score: " + s.GetScore());
        list.Add("gems: " + s.GetGems() + ", crowns: " + s.GetRubies() + ", zombies: " + s.GetInsects() + ", multiplier: x" + s.GetMultiplier()
            + ", coin multiplier: x" + s.GetCoinMultiplier());
        list.Add("jumps: " + s.GetJumps() + ", rolls: " + s.GetRolls() + ", rolls under: " + s.GetRollUnders() + ", shots: " + s.GetShotsFired()
            + ", donkeys: " + s.GetDonkies() + ", bulls: " + s.GetBulls() + ", birds: " + s.GetStorks() + ", medpacks used: " + s.GetMedpacks());
        list.Add("grenades: " + User.sInstance.GetItemCount("Grenade") + ", donkey items: " + User.sInstance.GetItemCount("Donkey")
            + ", medpacks: " + User.sInstance.GetItemCount("Medpack"));
        ErController player = UnityEngine.Object.FindObjectOfType(typeof(ErController)) as ErController;
        if (player != null)
        {
            list.Add("lane x: " + player.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture) + ", height: "
                + player.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture) + ", speed: " + player.GetRunSpeed()
                + ", mount: " + player.GetMountType() + ", bags: " + (ErChunkManager.sInstance != null ? ErChunkManager.sInstance.GetTotalBags() : 0));
        }
        return list;
    }

    /// <summary>
    /// Returns an empty list when there is no User. Upgrade items show their level; all other items
    /// show their count.
    /// </summary>
    public static List<string> Progress()
    {
        List<string> list = new List<string>();
        User u = User.sInstance;
        if (u == null)
        {
            return list;
        }
        list.Add("coins: " + u.GetGems() + ", cash: " + u.GetCash() + ", level: " + u.GetLevel() + ", multiplier: x" + u.GetMultiplier()
            + ", character: " + u.GetCharacterId());
        list.Add("high score: " + u.GetHighScore(-1) + " (characters: " + u.GetHighScore(0) + ", " + u.GetHighScore(1) + ", " + u.GetHighScore(2)
            + "), zombie high score: " + u.GetZombieHighScore());
        list.Add("most gems: " + u.GetMostGems() + ", longest distance: " + u.GetLongestDistance().ToString("0.0", CultureInfo.InvariantCulture)
            + ", total games: " + u.GetTotalGames() + ", total gems: " + u.GetTotalGems()
            + ", total distance: " + u.GetTotalDistance().ToString("0.0", CultureInfo.InvariantCulture));
        if (ItemManager.sInstance != null)
        {
            List<string> items = new List<string>();
            foreach (Item item in ItemManager.sInstance.items)
            {
                items.Add(item.name + (item.category == Item.Category.kUpgrade ? " level " + u.GetItemUpgrade(item.name) : " x" + u.GetItemCount(item.name)));
            }
            list.Add("items: " + string.Join(", ", items));
        }
        return list;
    }
}
