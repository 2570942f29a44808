// Plain stand-in of the Unity 4 engine (not Unity's code): objects, game objects, components
// and the transform hierarchy. The life cycle and the frame loop are in Runtime.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        static int sNextId = 1;
        readonly int mId = sNextId++;
        string mName = string.Empty;
        internal bool mDestroyed;

        public HideFlags hideFlags;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public int GetInstanceID()
        {
            return mId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return mId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Runtime.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Runtime.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0.0f)
        {
            Runtime.Destroy(obj, t);
        }

        public static void DestroyObject(Object obj, float t = 0.0f)
        {
            Runtime.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.mKeepOnLoad = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Runtime.FindAll(type))
            {
                return o;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Runtime.FindAll(type)).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal readonly Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mKeepOnLoad;
        internal bool mInWorld;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            mIsAsset = Runtime.sBuildingAsset;
            if (!mIsAsset)
            {
                Runtime.AddRoot(this);
            }
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                return mInWorld && !mDestroyed && mActiveSelf
                    && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (value == mActiveSelf)
            {
                return;
            }
            bool was = activeInHierarchy;
            mActiveSelf = value;
            Runtime.OnActiveChanged(this, was);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            Type type = Runtime.FindScriptType(className);
            if (type == null)
            {
                Debug.LogError("AddComponent: script '" + className + "' not found");
                return null;
            }
            return AddComponent(type);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = Runtime.CreateComponent(type, this);
            Runtime.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents)
            {
                if (c is T && !c.mDestroyed)
                {
                    list.Add((T)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            if (activeInHierarchy || mIsAsset)
            {
                Component c = GetComponent(type);
                if (c != null)
                {
                    return c;
                }
                foreach (Transform child in mTransform.mChildren)
                {
                    c = child.mGameObject.GetComponentInChildren(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            Runtime.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Runtime.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Runtime.SendMessage(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Runtime.SendMessage(this, methodName, value, true, options);
        }

        public static GameObject Find(string name)
        {
            return Runtime.FindGameObject(name, false);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws; the stub
        /// matches the tag as a plain string.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }

        public override string name
        {
            get { return mGameObject != null ? mGameObject.name : base.name; }
            set { if (mGameObject != null) mGameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return mGameObject.tag; }
            set { mGameObject.tag = value; }
        }

        public Rigidbody rigidbody { get { return mGameObject.rigidbody; } }
        public Animation animation { get { return mGameObject.animation; } }
        public Renderer renderer { get { return mGameObject.renderer; } }
        public AudioSource audio { get { return mGameObject.audio; } }
        public Collider collider { get { return mGameObject.collider; } }
        public Camera camera { get { return mGameObject.camera; } }
        public GUIText guiText { get { return mGameObject.guiText; } }

        public T GetComponent<T>() where T : Component
        {
            return mGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return mGameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return mGameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return mGameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return mGameObject.GetComponents<T>();
        }

        public void SendMessage(string methodName)
        {
            mGameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            mGameObject.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            mGameObject.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            mGameObject.SendMessage(methodName, value, options);
        }

        // Copies the component's private state into a clone (Instantiate); the serialized fields
        // are copied field by field.
        internal virtual void CopyFrom(Component source, Func<object, object> remap)
        {
        }

        // Called when the component's object becomes active (playAutomatically, playOnAwake).
        internal virtual void OnBecameActive()
        {
        }

        // Called each frame for engine components that keep time (animation, audio, particles).
        internal virtual void Tick(float deltaTime)
        {
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                Runtime.OnEnabledChanged(this);
            }
        }

        internal bool mEnabledRaw { get { return mEnabled; } set { mEnabled = value; } }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            mEnabled = ((Behaviour)source).mEnabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mOnEnableCalled;
        internal readonly List<Runtime.InvokeEntry> mInvokes = new List<Runtime.InvokeEntry>();
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        public void Invoke(string methodName, float time)
        {
            Runtime.AddInvoke(this, methodName, time, -1.0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            mInvokes.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            mInvokes.RemoveAll(e => e.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Runtime.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("StartCoroutine: " + GetType().Name + " has no method " + methodName);
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            return Runtime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in mCoroutines)
            {
                if (c.mMethod == methodName)
                {
                    c.mDone = true;
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        /// <summary>
        /// No scale is kept, so the world position combines only each parent's position and
        /// rotation; in Unity the parent's scale also multiplies the local offset.
        /// </summary>
        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.position + mParent.rotation * mLocalPosition; }
            set { mLocalPosition = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * (value - mParent.position); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return mParent == null ? this : mParent.root; }
        }

        public int childCount { get { return mChildren.Count; } }

        public void SetParent(Transform newParent)
        {
            if (newParent == mParent)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = mGameObject.activeInHierarchy;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            else
            {
                Runtime.RemoveRoot(mGameObject);
            }
            mParent = newParent;
            if (mParent != null)
            {
                mParent.mChildren.Add(this);
            }
            else if (!mGameObject.mIsAsset)
            {
                Runtime.AddRoot(mGameObject);
            }
            position = pos;
            rotation = rot;
            Runtime.OnActiveChanged(mGameObject, was);
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here; in Unity the
        /// call throws its own exception stating that the child index is out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.mChildren)
                {
                    if (child.mGameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.mParent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            rotation = rotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            rotation = rotation * Quaternion.AngleAxis(angle, axis);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(mChildren).GetEnumerator();
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            Transform t = (Transform)source;
            mLocalPosition = t.mLocalPosition;
            mLocalRotation = t.mLocalRotation;
        }
    }
}
