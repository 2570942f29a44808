// Plain stand-in of the Unity 4 engine (not Unity's code): the host's side. The program that
// plays the engine's part (the console example, or a test) gives the scene list, steps the frame
// loop in game time, sets the input, taps objects, clicks GUI buttons by label, and hears of
// opened URLs and Application.Quit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<KeyValuePair<string, string[]>> sScenes = new List<KeyValuePair<string, string[]>>();

        // One frame of the loop, in seconds of game time (before Time.timeScale).
        public static float frameTime = 1.0f / 60.0f;
        public static bool quitRequested;
        public static event Action<string> onOpenURL;
        public static event Action onQuit;

        // A scene is the list of prefab files (under Resources) of the objects it holds, in build
        // order.
        public static void AddScene(string name, params string[] objects)
        {
            sScenes.Add(new KeyValuePair<string, string[]>(name, objects));
        }

        internal static string[] SceneObjects(string name)
        {
            foreach (KeyValuePair<string, string[]> s in sScenes)
            {
                if (s.Key == name)
                {
                    return s.Value;
                }
            }
            return null;
        }

        internal static int SceneIndex(string name)
        {
            return sScenes.FindIndex(s => s.Key == name);
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < sScenes.Count ? sScenes[index].Key : "#" + index;
        }

        // Destroys every object and forgets the scenes, time and input: a fresh engine.
        public static void Reset()
        {
            Runtime.Clear();
            Physics.Clear();
            Time.Reset();
            Input.Reset();
            GUI.sLabels.Clear();
            GUI.sClick = null;
            sScenes.Clear();
            quitRequested = false;
            Application.sLoadedLevelName = string.Empty;
        }

        // Loads the first scene of the list, as the player does on launch.
        public static void Start()
        {
            Runtime.LoadScene(sScenes[0].Key, false);
        }

        public static void Frame()
        {
            Runtime.Frame(frameTime);
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime));
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Frame();
            }
        }

        public static IEnumerable<GameObject> objects
        {
            get { return Runtime.AllGameObjects(); }
        }

        public static void SetMouse(Vector2 position, bool held)
        {
            Input.sMouse = position;
            Input.sMouseHeld = held;
        }

        // The device's back key, down for a frame and up. An open native alert takes it, as the
        // device's dialog does, so the game does not hear it then.
        public static void Back()
        {
            if (AndroidBridge.CurrentAlert == null)
            {
                Input.sKeysHeld.Add(KeyCode.Escape);
            }
            Frame();
            Input.sKeysHeld.Remove(KeyCode.Escape);
            Frame();
        }

        // A finger down on the object and up again: OnMouseDown, a frame, OnMouseUp, a frame.
        public static void Tap(GameObject target)
        {
            Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
            Drag(new[] { center }, target);
        }

        // A drag from the middle of the screen by offset over three frames, then the finger is
        // lifted; started on a target, it gets OnMouseDown and OnMouseUp as a tap does.
        public static void Swipe(Vector2 offset, GameObject target = null)
        {
            Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
            Drag(new[] { center, center + offset * 0.5f, center + offset }, target);
        }

        // The finger held a frame at each point, then lifted a frame. As in Unity, an object whose
        // collider is disabled is not hit and gets no mouse messages.
        static void Drag(Vector2[] points, GameObject target)
        {
            Collider collider = target == null ? null : target.GetComponent<Collider>();
            bool hit = target != null && (collider == null || collider.enabled);
            for (int i = 0; i < points.Length; i++)
            {
                SetMouse(points[i], true);
                if (hit && i == 0)
                {
                    target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                }
                Frame();
            }
            SetMouse(points[points.Length - 1], false);
            if (hit)
            {
                target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            }
            Frame();
        }

        public static void ClickGui(string label)
        {
            GUI.sClick = label;
        }

        // What the last OnGUI pass drew: labels as they are, buttons as [label].
        public static IList<string> guiLabels
        {
            get { return GUI.sLabels.AsReadOnly(); }
        }

        internal static void RaiseOpenURL(string url)
        {
            if (onOpenURL != null)
            {
                onOpenURL(url);
            }
        }

        // The application quits: scripts get OnApplicationQuit and the preferences are saved.
        internal static void RaiseQuit()
        {
            quitRequested = true;
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            }
            PlayerPrefs.Save();
            if (onQuit != null)
            {
                onQuit();
            }
        }
    }
}
