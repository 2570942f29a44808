// Plain stand-in of the Unity 4 engine (not Unity's code): the world of game objects, the life
// cycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy),
// Invoke, coroutines, SendMessage, Instantiate and scene loading, all run on game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mMethod;
        internal bool mDone;
        internal int mWaitKind;     // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine
        internal float mWaitUntil;
        internal int mWaitFrame;
        internal Coroutine mWaitFor;
    }

    /// <summary>
    /// This AsyncOperation carries nothing: Unity's isDone, progress and allowSceneActivation are
    /// absent.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    internal static class Runtime
    {
        internal sealed class InvokeEntry
        {
            public string method;
            public float due;
            public float repeat;
            public long seq;
        }

        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        internal sealed class SceneRef
        {
            public FieldInfo field;
            public int index;
            public string name;
        }

        internal static bool sBuildingAsset;
        internal static int sSuppress;
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<Component> sComponents = new List<Component>();
        static readonly HashSet<MonoBehaviour> sInvokers = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, AsyncOperation>> sLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Dictionary<MethodInfo, int> sParamCounts = new Dictionary<MethodInfo, int>();
        static readonly Dictionary<string, Type> sScriptTypes = new Dictionary<string, Type>();
        internal static readonly Dictionary<Component, List<SceneRef>> sSceneRefs = new Dictionary<Component, List<SceneRef>>();
        static readonly List<KeyValuePair<Component, List<SceneRef>>> sPendingRefs = new List<KeyValuePair<Component, List<SceneRef>>>();
        static long sInvokeSeq;
        static bool sInEndOfFrame;
        internal static int sFrameCount;

        // ---- world registry --------------------------------------------------------------

        internal static void AddRoot(GameObject go)
        {
            go.mInWorld = true;
            sRoots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            sRoots.Remove(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in sRoots.ToArray())
            {
                Collect(root, all);
            }
            return all;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            if (go.mDestroyed)
            {
                return;
            }
            all.Add(go);
            foreach (Transform child in go.mTransform.mChildren)
            {
                Collect(child.mGameObject, all);
            }
        }

        internal static GameObject FindGameObject(string name, bool includeInactive)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in sRoots)
                {
                    if (root.name == parts[0] && !root.mDestroyed)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && (includeInactive || t.gameObject.activeInHierarchy))
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in AllGameObjects())
            {
                if (go.name == name && (includeInactive || go.activeInHierarchy))
                {
                    return go;
                }
            }
            return null;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            foreach (Component c in sComponents.ToArray())
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c) && c.mGameObject.activeInHierarchy)
                {
                    yield return c;
                }
            }
        }

        internal static IEnumerable<T> WorldComponents<T>() where T : Component
        {
            foreach (Component c in sComponents)
            {
                if (c is T && !c.mDestroyed)
                {
                    yield return (T)c;
                }
            }
        }

        internal static Type FindScriptType(string name)
        {
            Type t;
            if (sScriptTypes.TryGetValue(name, out t))
            {
                return t;
            }
            try
            {
                // The game's scripts are compiled into Assembly-CSharp, as in Unity.
                Assembly.Load("Assembly-CSharp");
            }
            catch (System.IO.IOException)
            {
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                {
                    break;
                }
                t = null;
            }
            sScriptTypes[name] = t;
            return t;
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = go;
            go.mComponents.Add(c);
            if (go.mInWorld)
            {
                sComponents.Add(c);
            }
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (sSuppress == 0 && c.mGameObject.activeInHierarchy)
            {
                EnableComponent(c);
            }
        }

        // ---- life cycle ----------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!sMethods.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                sMethods[type] = methods;
            }
            MethodInfo found;
            if (methods.TryGetValue(name, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methods[name] = found;
            if (found != null)
            {
                sParamCounts[found] = found.GetParameters().Length;
            }
            return found;
        }

        internal static int ParamCount(MethodInfo m)
        {
            return sParamCounts[m];
        }

        static object Call(Component target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && ParamCount(m) == 0)
            {
                object result = Call(mb, m, null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine(mb, routine, null);
                }
            }
        }

        static void EnableComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                c.OnBecameActive();
                return;
            }
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Message(mb, "Awake");
            }
            if (mb.mEnabledRaw && !mb.mOnEnableCalled && !mb.mDestroyed && mb.mGameObject.activeInHierarchy)
            {
                mb.mOnEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        static void DisableComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            foreach (Coroutine co in mb.mCoroutines)
            {
                co.mDone = true;
            }
            mb.mCoroutines.Clear();
            if (mb.mOnEnableCalled)
            {
                mb.mOnEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            if (sSuppress > 0 || !go.mInWorld)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                ActivateTree(go);
            }
            else if (!now && wasActive)
            {
                DeactivateTree(go);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!c.mDestroyed && go.activeInHierarchy)
                {
                    EnableComponent(c);
                }
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
            {
                ActivateTree(child.mGameObject);
            }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                DisableComponent(c);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
            {
                DeactivateTree(child.mGameObject);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (sSuppress > 0 || mb == null || !mb.mAwoken || mb.mDestroyed || !mb.mGameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.mEnabledRaw && !mb.mOnEnableCalled)
            {
                mb.mOnEnableCalled = true;
                Message(mb, "OnEnable");
            }
            else if (!mb.mEnabledRaw && mb.mOnEnableCalled)
            {
                mb.mOnEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.mDestroyed && mb.mEnabledRaw && mb.mGameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Component c in sComponents.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.mStarted && mb.mAwoken && Runs(mb))
                    {
                        mb.mStarted = true;
                        any = true;
                        Message(mb, "Start");
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        static void RunPhase(string name)
        {
            foreach (Component c in sComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.mStarted && Runs(mb))
                {
                    MethodInfo m = FindMethod(mb.GetType(), name);
                    if (m != null && ParamCount(m) == 0)
                    {
                        Call(mb, m, null);
                    }
                }
            }
        }

        // ---- destruction ---------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.mDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                bool was = go.activeInHierarchy;
                if (was)
                {
                    DeactivateTree(go);
                }
                if (go.mTransform.mParent != null)
                {
                    go.mTransform.mParent.mChildren.Remove(go.mTransform);
                }
                else
                {
                    sRoots.Remove(go);
                }
                DestroyTree(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // Destroying a Transform destroys its whole game object here. Unity refuses this
                // and logs an error that the Transform component can't be destroyed.
                if (c is Transform)
                {
                    DestroyNow(c.mGameObject);
                    return;
                }
                if (c.mGameObject.activeInHierarchy)
                {
                    DisableComponent(c);
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.mAwoken)
                {
                    Message(mb, "OnDestroy");
                }
                Forget(c);
                c.mGameObject.mComponents.Remove(c);
                return;
            }
            obj.mDestroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.mTransform.mChildren.ToArray())
            {
                DestroyTree(child.mGameObject);
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.mAwoken)
                {
                    Message(mb, "OnDestroy");
                }
                Forget(c);
            }
            go.mDestroyed = true;
        }

        static void Forget(Component c)
        {
            c.mDestroyed = true;
            sComponents.Remove(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.mInvokes.Clear();
                foreach (Coroutine co in mb.mCoroutines)
                {
                    co.mDone = true;
                }
                mb.mCoroutines.Clear();
            }
        }

        static void ProcessDestroyQueue(bool all)
        {
            foreach (KeyValuePair<Object, float> entry in sDestroyQueue.ToArray())
            {
                if (all || entry.Value <= Time.time)
                {
                    sDestroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        // ---- Invoke --------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (mb.mDestroyed)
            {
                return;
            }
            mb.mInvokes.Add(new InvokeEntry { method = method, due = Time.time + time, repeat = repeat, seq = sInvokeSeq++ });
            sInvokers.Add(mb);
        }

        static void RunInvokes()
        {
            List<KeyValuePair<MonoBehaviour, InvokeEntry>> due = new List<KeyValuePair<MonoBehaviour, InvokeEntry>>();
            foreach (MonoBehaviour mb in new List<MonoBehaviour>(sInvokers))
            {
                if (mb.mDestroyed || mb.mInvokes.Count == 0)
                {
                    sInvokers.Remove(mb);
                    continue;
                }
                foreach (InvokeEntry e in mb.mInvokes)
                {
                    if (e.due <= Time.time)
                    {
                        due.Add(new KeyValuePair<MonoBehaviour, InvokeEntry>(mb, e));
                    }
                }
            }
            due.Sort((a, b) => a.Value.due != b.Value.due ? a.Value.due.CompareTo(b.Value.due) : a.Value.seq.CompareTo(b.Value.seq));
            foreach (KeyValuePair<MonoBehaviour, InvokeEntry> pair in due)
            {
                MonoBehaviour mb = pair.Key;
                InvokeEntry e = pair.Value;
                if (mb.mDestroyed || !mb.mInvokes.Contains(e))
                {
                    continue;
                }
                if (e.repeat > 0.0f)
                {
                    e.due += e.repeat;
                }
                else
                {
                    mb.mInvokes.Remove(e);
                }
                MethodInfo m = FindMethod(mb.GetType(), e.method);
                if (m == null || ParamCount(m) != 0)
                {
                    Debug.LogError("Invoke: " + mb.GetType().Name + " has no method " + e.method + " without parameters");
                    continue;
                }
                Call(mb, m, null);
            }
        }

        // ---- coroutines ----------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                return null;
            }
            if (!mb.mGameObject.activeInHierarchy || mb.mDestroyed)
            {
                Debug.LogError("StartCoroutine: '" + mb.name + "' is inactive, so nothing starts");
                return null;
            }
            Coroutine c = new Coroutine { mOwner = mb, mRoutine = routine, mMethod = method };
            mb.mCoroutines.Add(c);
            sCoroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.mDone)
            {
                c.mDone = true;
                c.mOwner.mCoroutines.Remove(c);
                return;
            }
            object y = c.mRoutine.Current;
            c.mWaitFrame = sFrameCount;
            if (y is WaitForSeconds)
            {
                c.mWaitKind = 1;
                c.mWaitUntil = Time.time + ((WaitForSeconds)y).mSeconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.mWaitKind = 2;
                if (sInEndOfFrame)
                {
                    c.mWaitFrame = sFrameCount + 1;
                }
            }
            else if (y is Coroutine)
            {
                c.mWaitKind = 3;
                c.mWaitFor = (Coroutine)y;
            }
            else
            {
                // An AsyncOperation falls into this case like any other unmatched value, so it
                // only waits for the next frame. Unity holds the coroutine until the operation is
                // done.
                c.mWaitKind = 0;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            sInEndOfFrame = endOfFrame;
            foreach (Coroutine c in sCoroutines.ToArray())
            {
                if (c.mDone || c.mOwner.mDestroyed)
                {
                    c.mDone = true;
                    sCoroutines.Remove(c);
                    continue;
                }
                bool ready;
                if (endOfFrame)
                {
                    ready = c.mWaitKind == 2 && c.mWaitFrame <= sFrameCount;
                }
                else if (c.mWaitKind == 0)
                {
                    ready = sFrameCount > c.mWaitFrame;
                }
                else if (c.mWaitKind == 1)
                {
                    ready = Time.time >= c.mWaitUntil;
                }
                else if (c.mWaitKind == 3)
                {
                    ready = c.mWaitFor == null || c.mWaitFor.mDone;
                }
                else
                {
                    ready = false;
                }
                if (ready)
                {
                    Resume(c);
                    if (c.mDone)
                    {
                        sCoroutines.Remove(c);
                    }
                }
            }
            sInEndOfFrame = false;
        }

        // ---- SendMessage -----------------------------------------------------------------

        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.mDestroyed)
                {
                    continue;
                }
                MethodInfo m = FindMethod(mb.GetType(), name);
                if (m == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    Call(mb, m, null);
                }
                else if (!hasValue)
                {
                    Debug.LogError("SendMessage: " + mb.GetType().Name + "." + name + " takes an argument and none was given");
                }
                else if (value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                {
                    Debug.LogError("SendMessage: " + mb.GetType().Name + "." + name + " takes a " + ps[0].ParameterType.Name + ", not a " + value.GetType().Name);
                }
                else
                {
                    Call(mb, m, new object[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage: nothing on '" + go.name + "' has a method " + name);
            }
        }

        // ---- Instantiate -----------------------------------------------------------------

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("Instantiate: no object given");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).mGameObject;
            }
            if (source == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
            sSuppress++;
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                Func<object, object> remap = o =>
                {
                    object mapped;
                    return o != null && map.TryGetValue(o, out mapped) ? mapped : o;
                };
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    Component src = pair.Key as Component;
                    if (src == null)
                    {
                        continue;
                    }
                    Component dst = (Component)pair.Value;
                    Serialization.CopyFields(src, dst, remap);
                    dst.CopyFrom(src, remap);
                    List<SceneRef> refs;
                    if (sSceneRefs.TryGetValue(src, out refs))
                    {
                        sPendingRefs.Add(new KeyValuePair<Component, List<SceneRef>>(dst, refs));
                    }
                }
                root.name = source.name + "(Clone)";
                root.mTransform.position = position ?? source.mTransform.position;
                root.mTransform.rotation = rotation ?? source.mTransform.rotation;
            }
            finally
            {
                sSuppress--;
            }
            if (sSuppress == 0)
            {
                ResolveSceneRefs();
                ActivateTree(root);
            }
            return (Object)map[original];
        }

        static Object CloneAsset(Object original)
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object copy = (Object)clone.Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go.mActiveSelf = source.mActiveSelf;
            map[source] = go;
            map[source.mTransform] = go.mTransform;
            go.mTransform.CopyFrom(source.mTransform, null);
            foreach (Component c in source.mComponents)
            {
                if (!(c is Transform) && !c.mDestroyed)
                {
                    map[c] = CreateComponent(c.GetType(), go);
                }
            }
            foreach (Transform child in source.mTransform.mChildren)
            {
                GameObject clone = CloneTree(child.mGameObject, map);
                RemoveRoot(clone);
                clone.mTransform.mParent = go.mTransform;
                go.mTransform.mChildren.Add(clone.mTransform);
            }
            return go;
        }

        static void ResolveSceneRefs()
        {
            foreach (KeyValuePair<Component, List<SceneRef>> pair in sPendingRefs.ToArray())
            {
                foreach (SceneRef r in pair.Value)
                {
                    GameObject target = FindGameObject(r.name, true);
                    Type want = r.field.FieldType.IsArray ? r.field.FieldType.GetElementType() : r.field.FieldType;
                    object value = target == null ? null
                        : want == typeof(GameObject) ? (object)target
                        : want == typeof(Transform) ? target.transform
                        : target.GetComponent(want);
                    if (value == null)
                    {
                        Debug.LogError("Scene object '" + r.name + "' for " + pair.Key.GetType().Name + "." + r.field.Name + " not found");
                    }
                    if (r.index >= 0)
                    {
                        ((Array)r.field.GetValue(pair.Key)).SetValue(value, r.index);
                    }
                    else
                    {
                        r.field.SetValue(pair.Key, value);
                    }
                }
            }
            sPendingRefs.Clear();
        }

        // ---- scenes and the frame loop -----------------------------------------------------

        internal static void QueueLoad(string scene, AsyncOperation additive)
        {
            sLoads.Add(new KeyValuePair<string, AsyncOperation>(scene, additive));
        }

        internal static void LoadScene(string scene, bool additive)
        {
            string[] objects = Host.SceneObjects(scene);
            if (objects == null)
            {
                Debug.LogError("LoadLevel: the host has no scene '" + scene + "'");
                return;
            }
            if (!additive)
            {
                foreach (GameObject root in sRoots.ToArray())
                {
                    if (!root.mKeepOnLoad)
                    {
                        DestroyNow(root);
                    }
                }
                Application.sLoadedLevelName = scene;
            }
            List<GameObject> created = new List<GameObject>();
            sSuppress++;
            try
            {
                foreach (string path in objects)
                {
                    GameObject asset = Resources.Load(path) as GameObject;
                    if (asset == null)
                    {
                        Debug.LogError("Scene object '" + path + "' not found in Resources");
                        continue;
                    }
                    GameObject go = (GameObject)Clone(asset, null, null);
                    go.name = asset.name;
                    created.Add(go);
                }
                ResolveSceneRefs();
            }
            finally
            {
                sSuppress--;
            }
            foreach (GameObject go in created)
            {
                ActivateTree(go);
            }
        }

        internal static void Frame(float dt)
        {
            sFrameCount++;
            RunStarts();
            float scaled = dt * Time.timeScale;
            Time.sFrameTime += scaled;
            Time.sInFixed = true;
            // No maximum allowed timestep caps this loop, unlike Unity, so a long frame runs every
            // fixed step it covers, each followed by a physics step.
            while (Time.sFixedTime + Time.fixedDeltaTime <= Time.sFrameTime + 1e-5f)
            {
                Time.sFixedTime += Time.fixedDeltaTime;
                RunPhase("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.sInFixed = false;
            Time.sDeltaTime = scaled;
            Input.BeginFrame();
            RunStarts();
            RunPhase("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Component c in sComponents.ToArray())
            {
                if (!c.mDestroyed && c.mGameObject.activeInHierarchy)
                {
                    c.Tick(scaled);
                }
            }
            RunPhase("LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once a frame here. Unity calls it at least twice per frame, for the
            // layout and repaint events, and again for each input event.
            RunPhase("OnGUI");
            GUI.EndFrame();
            RunCoroutines(true);
            ProcessDestroyQueue(false);
            foreach (KeyValuePair<string, AsyncOperation> load in sLoads.ToArray())
            {
                sLoads.Remove(load);
                LoadScene(load.Key, load.Value != null);
            }
            Input.EndFrame();
        }

        internal static void Clear()
        {
            foreach (GameObject root in sRoots.ToArray())
            {
                DestroyNow(root);
            }
            sRoots.Clear();
            sComponents.Clear();
            sInvokers.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            sLoads.Clear();
            sPendingRefs.Clear();
            sFrameCount = 0;
        }
    }
}
