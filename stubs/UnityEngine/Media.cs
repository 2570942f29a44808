// Plain stand-in of the Unity 4 engine (not Unity's code): animation, audio and rendering kept as
// state only. Nothing is drawn or heard: a clip plays for its length, a renderer keeps its
// material, a camera its settings, a GUI button reports the host's click on its label.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class AnimationClip : Object
    {
        public float length = 1.0f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1.0f;
        public float weight = 1.0f;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        public bool enabled;

        public float length { get { return clip.length; } }

        internal bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

        internal bool Playing { get { return enabled && (Loops || time < length); } }

        /// <summary>
        /// Empty here, so the state keeps animating the whole hierarchy; in Unity this call limits
        /// the state to the given transform and, when recursive is true, its children.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive = true)
        {
        }

        public static implicit operator bool(AnimationState s)
        {
            return s != null;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> mStates = new List<AnimationState>();
        readonly List<string> mQueue = new List<string>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = mStates.Find(x => x.name == name);
                if (s == null)
                {
                    AnimationClip c = clip != null && clip.name == name ? clip : (AnimationClip)Serialization.NamedAsset(typeof(AnimationClip), name);
                    s = new AnimationState { name = name, clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
                    mStates.Add(s);
                }
                return s;
            }
        }

        // The prefab file lists the clips an Animation holds ("clips": [...]).
        internal void Set_clips(AnimationClip[] clips)
        {
            foreach (AnimationClip c in clips)
            {
                AddClip(c, c.name);
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            mStates.RemoveAll(x => x.name == newName);
            mStates.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }

        public bool isPlaying
        {
            get { return mStates.Exists(s => s.Playing); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = mStates.Find(x => x.name == name);
            return s != null && s.Playing;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (AnimationState s in mStates)
            {
                if (s != state && s.layer == state.layer)
                {
                    s.enabled = false;
                    s.time = 0.0f;
                }
            }
            state.enabled = true;
            state.time = 0.0f;
            mQueue.Clear();
            return true;
        }

        /// <summary>
        /// fadeLength is ignored and the new animation replaces the others on its layer at once; in
        /// Unity it fades in over fadeLength seconds while the others fade out.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        /// <summary>
        /// fadeLength is ignored here as well, so the queued animation starts with no blend once
        /// the queue reaches it; in Unity it is cross-faded in.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
        {
            return PlayQueued(animation);
        }

        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = this[animation];
            if (!mStates.Exists(s => s.Playing && s.layer == state.layer))
            {
                Play(animation);
            }
            else
            {
                mQueue.Add(animation);
            }
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState s in mStates)
            {
                s.enabled = false;
                s.time = 0.0f;
            }
            mQueue.Clear();
        }

        public void Stop(string name)
        {
            AnimationState s = mStates.Find(x => x.name == name);
            if (s != null)
            {
                s.enabled = false;
                s.time = 0.0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(mStates).GetEnumerator();
        }

        internal override void OnBecameActive()
        {
            if (playAutomatically && clip != null && enabled)
            {
                Play();
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (!enabled)
            {
                return;
            }
            bool layer0Playing = false;
            foreach (AnimationState s in mStates)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += deltaTime * s.speed;
                if (!s.Loops && s.time >= s.length)
                {
                    s.enabled = false;
                }
                layer0Playing |= s.Playing && s.layer == 0;
            }
            if (!layer0Playing && mQueue.Count > 0)
            {
                string next = mQueue[0];
                List<string> rest = mQueue.GetRange(1, mQueue.Count - 1);
                Play(next);
                mQueue.AddRange(rest);
            }
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            base.CopyFrom(source, remap);
            foreach (AnimationState s in ((Animation)source).mStates)
            {
                mStates.Add(new AnimationState { name = s.name, clip = s.clip, speed = s.speed, weight = s.weight, layer = s.layer, wrapMode = s.wrapMode, blendMode = s.blendMode });
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1.0f;
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public float pitch = 1.0f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        bool mPlaying;

        public bool isPlaying
        {
            get { return mPlaying && clip != null; }
        }

        public void Play()
        {
            mPlaying = clip != null;
            time = 0.0f;
        }

        public void Stop()
        {
            mPlaying = false;
            time = 0.0f;
        }

        /// <summary>
        /// Empty in this stub: nothing plays, and isPlaying and time do not change; in Unity the
        /// clip plays once, scaled by volumeScale, alongside whatever the source already plays.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1.0f)
        {
        }

        internal override void OnBecameActive()
        {
            if (playOnAwake && enabled && clip != null)
            {
                Play();
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (mPlaying && enabled)
            {
                time += deltaTime * Mathf.Abs(pitch);
                if (!loop && clip != null && time >= clip.length)
                {
                    Stop();
                }
            }
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class RenderTexture : Texture
    {
        RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Release and ReleaseTemporary do nothing here, and GetTemporary always builds a new
        /// texture; Unity frees the texture's hardware resources and reuses temporary textures from
        /// a pool.
        /// </summary>
        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> sGlobals = new Dictionary<string, float>();

        /// <summary>
        /// Always true in this stub; in Unity it reports whether the shader can run on the current
        /// graphics hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        public static Shader Find(string name)
        {
            return (Shader)Serialization.NamedAsset(typeof(Shader), name);
        }

        public static void SetGlobalFloat(string propertyName, float value)
        {
            sGlobals[propertyName] = value;
        }

    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, Texture> p in source.mTextures) mTextures[p.Key] = p.Value;
            foreach (KeyValuePair<string, Vector2> p in source.mOffsets) mOffsets[p.Key] = p.Value;
            foreach (KeyValuePair<string, float> p in source.mFloats) mFloats[p.Key] = p.Value;
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            mTextures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return mTextures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            mOffsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return mOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetFloat(string propertyName, float value)
        {
            mFloats[propertyName] = value;
        }

    }

    public class Renderer : Component
    {
        bool mEnabled = true;
        Material mShared;
        Material mInstance;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public Material material
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = mShared != null ? new Material(mShared) : new Material((Shader)null);
                }
                return mInstance;
            }
            set { mInstance = value; }
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            Renderer r = (Renderer)source;
            mEnabled = r.mEnabled;
            mShared = r.mInstance ?? r.mShared;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public Texture texture;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Runtime.WorldComponents<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in Runtime.WorldComponents<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy)
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 cameraToWorldMatrix
        {
            get { return worldToCameraMatrix.inverse; }
        }

        /// <summary>
        /// Empty in this stub; in Unity this renders the camera once into its target.
        /// </summary>
        public void Render()
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both blits are empty, so dest keeps whatever it held; in Unity, Blit copies source into
        /// dest through a material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
        {
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed at true here; in Unity it depends on the graphics hardware.
        /// </summary>
        public static bool supportsImageEffects { get { return true; } }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Empty here; in Unity this combines the static child meshes under the root into batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1.0f;
        public bool loop;
        float mTime;
        bool mPlaying;

        public bool isPlaying { get { return mPlaying; } }
        public bool isStopped { get { return !mPlaying; } }

        /// <summary>
        /// withChildren is ignored by every method of this stub, so child particle systems are
        /// never touched; in Unity it passes the call on to them.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            mPlaying = true;
            mTime = 0.0f;
        }

        public void Stop(bool withChildren = true)
        {
            mPlaying = false;
        }

        public void Clear(bool withChildren = true)
        {
        }

        /// <summary>
        /// Gives only the playing flag; in Unity the system stays alive after Stop until the
        /// particles it already emitted have died.
        /// </summary>
        public bool IsAlive(bool withChildren = true)
        {
            return mPlaying;
        }

        internal override void Tick(float deltaTime)
        {
            if (mPlaying && !loop)
            {
                mTime += deltaTime;
                if (mTime >= duration)
                {
                    mPlaying = false;
                }
            }
        }
    }

    // GUI.Button reports a click when the host has clicked its label (Host.ClickGui).
    public static class GUI
    {
        internal static List<string> sFrameLabels = new List<string>();
        internal static List<string> sLabels = new List<string>();
        internal static string sClick;

        public static void Label(Rect position, string text)
        {
            sFrameLabels.Add(text);
        }

        /// <summary>
        /// position is ignored, and the label is recorded with brackets around it; in Unity a
        /// button is drawn in that rectangle and it returns true when the user clicks it.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            sFrameLabels.Add("[" + text + "]");
            if (sClick != null && sClick == text)
            {
                sClick = null;
                return true;
            }
            return false;
        }

        internal static void BeginFrame()
        {
            sFrameLabels = new List<string>();
        }

        internal static void EndFrame()
        {
            sLabels = sFrameLabels;
            sClick = null;
        }
    }
}
