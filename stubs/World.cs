// Plain stand-in for the Unity engine (physics, navigation, rendering, audio), written for this
// project's scripts from what they call; it is not the engine's code. Colliders are world boxes,
// the NavMesh is the ground plane y = 0, rendering keeps state only, audio records what is heard.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    // ---------- Physics ----------

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The collider's box in local space (center, size); the world bounds enclose its corners.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = new Vector3(0f, 0f, 0f);
            size = new Vector3(1f, 1f, 1f);
        }

        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 s);
                Vector3 h = s * 0.5f;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        c.x + ((i & 1) == 0 ? -h.x : h.x),
                        c.y + ((i & 2) == 0 ? -h.y : h.y),
                        c.z + ((i & 4) == 0 ? -h.z : h.z));
                    Vector3 w = transform.TransformPoint(corner);
                    min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                    max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>
        /// Gives the nearest point on the world bounds box, not on the collider's true shape as
        /// Unity does.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);
        public float radius { get; set; } = 0.5f;
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        { c = center; float d = radius * 2f; s = new Vector3(d, d, d); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override void LocalBox(out Vector3 c, out Vector3 s)
        { c = center; float d = radius * 2f; s = new Vector3(d, Mathf.Max(height, d), d); }
    }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; } = new Vector3(0f, 1f, 0f);
        public bool isGrounded { get; private set; }

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        { c = center; float d = radius * 2f; s = new Vector3(d, Mathf.Max(height, d), d); }

        // No walls: the only thing the controller stands on is the ground plane y = 0.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            isGrounded = p.y <= 0f;
            if (isGrounded) p = new Vector3(p.x, 0f, p.z);
            transform.position = p;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Both flags are only stored, since no gravity or forces move the body in this stub,
        /// unlike Unity.
        /// </summary>
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>
        /// Hits come back sorted nearest first, whereas Unity returns RaycastAll results in no set
        /// order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        // Every hit along the ray, nearest first (stable for equal distances).
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            var hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-7f || !(maxDistance >= 0f)) return hits;
            Vector3 dir = direction / length;
            foreach (Collider c in Object.FindObjectsByType<Collider>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                // Each collider is tested as its world axis-aligned bounds, so spheres, capsules
                // and rotated boxes are hit on that box rather than on their true shape as in
                // Unity.
                Bounds b = c.bounds;
                if (Slab(origin, dir, b.min, b.max, out float t, out Vector3 normal) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // Ray against an axis-aligned box; a box that holds the origin is not hit.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = new Vector3(0f, 0f, 0f);
            float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, Lo = { min.x, min.y, min.z }, Hi = { max.x, max.y, max.z };
            bool inside = true;
            for (int i = 0; i < 3; i++) inside &= O[i] >= Lo[i] && O[i] <= Hi[i];
            if (inside) return false;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(D[i]) < 1e-9f)
                {
                    if (O[i] < Lo[i] || O[i] > Hi[i]) return false;
                    continue;
                }
                float t1 = (Lo[i] - O[i]) / D[i], t2 = (Hi[i] - O[i]) / D[i];
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tNear) { tNear = near; axis = i; sign = D[i] > 0f ? -1f : 1f; }
                if (far < tFar) tFar = far;
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0f) return false;
            t = tNear;
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return true;
        }
    }

    // ---------- Rendering (state only, no pixels) ----------

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsByType<Camera>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(
                0.5f + local.x / (local.z * tan * aspect) * 0.5f,
                0.5f + local.y / (local.z * tan) * 0.5f,
                local.z);
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public LightType type { get; set; } = LightType.Point;
    }

    public class Renderer : Component
    {
        Material instance;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Each renderer is treated as a box of lossyScale at its position, ignoring mesh and
        /// rotation, while Unity uses the mesh's bounds.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public Material sharedMaterial { get; set; }

        // Like the engine, the first get makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, instance))
                {
                    instance = new Material(sharedMaterial);
                    instance.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = instance;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        // The stand-in knows every shader name; one shader object per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unity returns null for a name it cannot find, but here an unknown name still gets a
            // shader.
            if (!known.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader();
                s.name = name;
                known[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Material source;

        public Shader shader { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            this.source = source;
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            color = source.color;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        /// <summary>
        /// Unity asks the shader whether it declares the property, but here only _Color and floats
        /// set on this material or its source chain count.
        /// </summary>
        public bool HasProperty(string name) =>
            name == "_Color" || floats.ContainsKey(name) || (!ReferenceEquals(source, null) && source.HasProperty(name));
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
    }

    // ---------- Audio (what is heard is recorded) ----------

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept, and the sample count, channels, frequency and stream flag are
        /// ignored, unlike Unity.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name };
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float vol = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool isPlaying { get; private set; }

        // The engine starts a source with playOnAwake when it is enabled.
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { isPlaying = false; }

        // Playback ends at once; isPlaying stays true until Stop.
        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            isPlaying = true;
            Hear(clip, 1f);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            Hear(clip, volumeScale);
        }

        void Hear(AudioClip c, float scale)
        {
            // spatialBlend and the distance to the listener play no part here, unlike Unity's 3D
            // attenuation.
            float v = volume * scale * AudioListener.volume;
            EngineHost.Record("sound", string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00})", c.name, v));
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    // The walkable surface is the ground plane y = 0.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// areaMask is ignored in this stub.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            float dy = Mathf.Abs(sourcePosition.y);
            if (dy > maxDistance)
            {
                hit = default;
                return false;
            }
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), distance = dy, hit = true };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasTarget;

        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }

        public bool isOnNavMesh =>
            enabled && gameObject.activeInHierarchy && Mathf.Abs(transform.position.y) <= 0.01f;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            this.target = new Vector3(target.x, 0f, target.z);
            hasTarget = true;
            return true;
        }

        void OnDisable() { hasTarget = false; }

        // Walks on the plane toward the destination, facing the way it moves.
        void Update()
        {
            if (!hasTarget || !isOnNavMesh) return;
            Vector3 p = transform.position;
            Vector3 to = new Vector3(target.x - p.x, 0f, target.z - p.z);
            float dist = to.magnitude;
            if (dist <= stoppingDistance || dist < 1e-5f) return;
            // The agent moves at full speed at once and turns instantly, with none of Unity's
            // acceleration or angular speed limits.
            float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
            Vector3 dir = to / dist;
            transform.position = new Vector3(p.x + dir.x * step, 0f, p.z + dir.z * step);
            transform.rotation = Quaternion.LookRotation(dir);
        }
    }
}
