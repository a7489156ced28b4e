// Stand-in for the Unity engine: built-in components (camera, colliders and raycasts, legacy animation,
// audio, particles, renderers and materials) and Resources. Nothing is drawn or heard; the state is real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        private float? aspectOverride;
        private Matrix4x4? projectionOverride;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); }
        }

        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }

        public float aspect
        {
            get { return aspectOverride ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); }
            set { aspectOverride = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (projectionOverride.HasValue)
                    return projectionOverride.Value;
                if (orthographic)
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { projectionOverride = value; }
        }

        public void ResetProjectionMatrix()
        {
            projectionOverride = null;
        }

        // view space looks down -z, as in Unity
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                for (int c = 0; c < 4; c++)
                    m[2, c] = -m[2, c];
                return m;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector4 view = worldToCameraMatrix.Multiply(new Vector4(p.x, p.y, p.z, 1));
            Vector4 clip = projectionMatrix.Multiply(view);
            float w = Math.Abs(clip.w) > 1e-8f ? clip.w : 1e-8f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(p));
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = v.x * 2f - 1f, y = v.y * 2f - 1f;
            Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1f));
            Vector3 far = inv.MultiplyPoint(new Vector3(x, y, 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            return ViewportPointToRay(ScreenToViewportPoint(s));
        }

        // s.z is the distance from the camera along its forward axis
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Ray ray = ScreenPointToRay(s);
            Vector3 forward = transform.forward;
            float along = Vector3.Dot(ray.direction, forward);
            float t = along != 0 ? (s.z - Vector3.Dot(ray.origin - transform.position, forward)) / along : 0f;
            return ray.GetPoint(t);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        protected virtual Bounds LocalBox
        {
            get { return new Bounds(Vector3.zero, Vector3.one); }
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds b = new Bounds(m.MultiplyPoint(local.min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    b.Encapsulate(m.MultiplyPoint(corner));
                }
                return b;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            // The ray is tested against the world-space axis-aligned bounds, so a rotated box is
            // hit anywhere inside its enclosing box, unlike Unity, which tests the collider's
            // exact shape.
            if (!bounds.IntersectRay(ray, out d) || d > maxDistance)
                return false;
            hitInfo.collider = this;
            hitInfo.distance = d;
            hitInfo.point = ray.GetPoint(d);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        protected override Bounds LocalBox
        {
            get { return new Bounds(center, size); }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Engine.FindObjects(typeof(Collider)).Cast<Collider>())
            {
                RaycastHit hit;
                if (c.enabled && c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 inertiaTensor = Vector3.one;
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference r)
        {
            return r != null;
        }
    }

    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState : TrackedReference
    {
        public string name;
        public AnimationClip clip;
        public float length;
        public float time;
        public float speed = 1f;
        public float weight;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;

        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0f; }
            set { time = value * length; }
        }

        public float normalizedSpeed
        {
            get { return length > 0 ? speed / length : speed; }
            set { speed = value * length; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        private List<AnimationState> states = new List<AnimationState>();
        private List<AnimationState> queued = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get { return states.FirstOrDefault(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return states.Any(s => s.enabled); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip, length = clip.length, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
            if (this.clip == null)
                this.clip = clip;
        }

        private void OnEnable()
        {
            if (playAutomatically && clip != null && !isPlaying)
                Play();
        }

        public bool Play()
        {
            return clip != null && Play(states.FirstOrDefault(s => s.clip == clip)?.name ?? clip.name);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        // As in Unity: other states stop; a state already playing is not rewound.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in states)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
                    Stop(s);
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // fadeLength is ignored and the switch is instant, where Unity blends the state
            // weights over that time.
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Play(animation, mode);
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            return PlayQueued(animation, queue, PlayMode.StopSameLayer);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return null;
            }
            if (queue == QueueMode.PlayNow || !isPlaying)
            {
                state.time = 0;
                Play(animation, mode);
            }
            else
                queued.Add(state);
            // Returns the named state itself and queues that same state, where Unity creates and
            // returns a new queued copy of it.
            return state;
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            // fadeLength is ignored here too, so the queued clip starts with no blend.
            return PlayQueued(animation);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            return PlayQueued(animation, queue, mode);
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
                Stop(s);
            queued.Clear();
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
                Stop(s);
        }

        private static void Stop(AnimationState s)
        {
            s.enabled = false;
            s.time = 0;
        }

        public void Rewind()
        {
            foreach (AnimationState s in states)
                s.time = 0;
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null)
                s.time = 0;
        }

        internal override void Tick(float dt)
        {
            foreach (AnimationState s in states.Where(s => s.enabled).ToArray())
            {
                s.time += dt * s.speed;
                if (s.time < s.length)
                    continue;
                // PingPong wraps like Loop here, where Unity plays the clip backwards on every
                // other pass.
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
                    s.time = s.length > 0 ? s.time % s.length : 0;
                else if (s.wrapMode == WrapMode.ClampForever)
                    s.time = s.length;
                else
                    Stop(s);
            }
            if (!isPlaying && queued.Count > 0)
            {
                AnimationState next = queued[0];
                queued.RemoveAt(0);
                next.time = 0;
                Play(next.name);
            }
        }

        internal override void OnCloned(Func<object, object> map)
        {
            states = states.Select(s => (AnimationState)s.MemberwiseCloneState()).ToList();
            queued = new List<AnimationState>();
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToList().GetEnumerator();
        }
    }

    internal static class AnimationStateCopy
    {
        internal static AnimationState MemberwiseCloneState(this AnimationState s)
        {
            return new AnimationState { name = s.name, clip = s.clip, length = s.length, time = s.time, speed = s.speed, weight = s.weight, enabled = s.enabled, layer = s.layer, wrapMode = s.wrapMode };
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        private void Awake()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        public void Play()
        {
            playing = clip != null;
            time = 0;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null)
                return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }

        internal override void Tick(float dt)
        {
            if (!playing)
                return;
            time += dt * pitch;
            if (time >= clip.length)
            {
                if (loop)
                    time %= clip.length > 0 ? clip.length : 1f;
                else
                    Stop();
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// Only sets the flag, which stays set until Stop is called, where Unity emits particles
        /// and a non-looping system stops by itself once its duration and particles run out.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Texture mainTexture;

        /// <summary>
        /// Unity has no parameterless constructor: a material there is built from a shader or
        /// copied from another; here it starts with just a white _Color.
        /// </summary>
        public Material()
        {
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0);
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 value)
        {
            offsets[propertyName] = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material[] shared = { new Material() };
        private Material[] instances;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = (Material[])value.Clone();
                instances = null;
            }
        }

        // As in Unity, reading .material gives this renderer its own copy of the shared material.
        public Material[] materials
        {
            get
            {
                if (instances == null)
                    instances = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                shared = instances;
                return (Material[])instances.Clone();
            }
            set
            {
                instances = (Material[])value.Clone();
                shared = instances;
            }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadResource(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
