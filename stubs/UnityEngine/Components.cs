// Stand-in for the Unity engine's built-in components (UnityEngine): physics bodies and colliders
// (no collision detection: the host delivers trigger messages), meshes, renderers, materials,
// particles, camera, audio and canvas group. They hold their values and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>While on, the frame loop moves each Rigidbody2D by its velocity.</summary>
        public static bool autoSimulation { get; set; } = true;
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                while (paths.Count > value) paths.RemoveAt(paths.Count - 1);
                while (paths.Count < value) paths.Add(new Vector2[0]);
            }
        }

        public void SetPath(int index, Vector2[] points) => paths[index] = points.ToArray();

        /// <summary>The first path's points.</summary>
        public Vector2[] points
        {
            get { return paths.Count == 0 ? new Vector2[0] : paths[0].ToArray(); }
            set
            {
                if (paths.Count == 0) paths.Add(value);
                else paths[0] = value;
            }
        }
    }

    /// <summary>As in Unity, the array properties hand out and take copies.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private int[] triangleArray = new int[0];
        private Vector3[] normalArray = new Vector3[0];
        private Vector2[] uvArray = new Vector2[0];

        public Vector3[] vertices { get { return vertexArray.ToArray(); } set { vertexArray = value.ToArray(); } }
        public int[] triangles { get { return triangleArray.ToArray(); } set { triangleArray = value.ToArray(); } }
        public Vector3[] normals { get { return normalArray.ToArray(); } set { normalArray = value.ToArray(); } }
        public Vector2[] uv { get { return uvArray.ToArray(); } set { uvArray = value.ToArray(); } }

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            name = source.name;
            vertexArray = source.vertexArray;
            triangleArray = source.triangleArray;
            normalArray = source.normalArray;
            uvArray = source.uvArray;
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            triangleArray = new int[0];
            normalArray = new Vector3[0];
            uvArray = new Vector2[0];
        }

        public void RecalculateNormals()
        {
            var result = new Vector3[vertexArray.Length];
            var t = triangleArray;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = vertexArray[t[i]], b = vertexArray[t[i + 1]], c = vertexArray[t[i + 2]];
                Vector3 normal = Vector3.Cross(b - a, c - a);
                result[t[i]] += normal;
                result[t[i + 1]] += normal;
                result[t[i + 2]] += normal;
            }
            normalArray = result.Select(n => n.normalized).ToArray();
        }

        public void RecalculateTangents() { }

        public void RecalculateBounds() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] private bool instanced;

        /// <summary>Gives this filter its own copy of the shared mesh on first use, as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced && sharedMesh != null)
                {
                    sharedMesh = new Mesh(sharedMesh);
                }
                instanced = true;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                instanced = true;
            }
        }
    }

    public class Texture : Object { }

    public sealed class Sprite : Object { }

    public sealed class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        [NonSerialized] private bool instanced;

        /// <summary>Gives this renderer its own copy of the shared material on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!instanced) sharedMaterial = new Material(sharedMaterial ?? new Material());
                instanced = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        public float startLifetime = 1f;
        public Color startColor = Color.white;
        public bool emissionEnabled = true;
        public Vector3 velocityMultiplier;
        public float speedModifierMultiplier = 1f;
        public MeshRenderer shapeMeshRenderer;
        [NonSerialized] private float playedAt = float.NegativeInfinity;

        public bool isPlaying => Time.time - playedAt < duration + startLifetime;

        public void Play() => playedAt = Time.time;

        public void Stop() => playedAt = float.NegativeInfinity;

        public bool IsAlive(bool withChildren = true) =>
            isPlaying || (withChildren && GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.isPlaying));

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration => system.duration;

            public MinMaxCurve startLifetime
            {
                get { return new MinMaxCurve(system.startLifetime); }
                set { system.startLifetime = value.constant; }
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.startColor); }
                set { system.startColor = value.color; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public float xMultiplier
            {
                get { return system.velocityMultiplier.x; }
                set { system.velocityMultiplier.x = value; }
            }

            public float yMultiplier
            {
                get { return system.velocityMultiplier.y; }
                set { system.velocityMultiplier.y = value; }
            }

            public float zMultiplier
            {
                get { return system.velocityMultiplier.z; }
                set { system.velocityMultiplier.z = value; }
            }

            public float speedModifierMultiplier
            {
                get { return system.speedModifierMultiplier; }
                set { system.speedModifierMultiplier = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public MeshRenderer meshRenderer
            {
                get { return system.shapeMeshRenderer; }
                set { system.shapeMeshRenderer = value; }
            }
        }
    }

    /// <summary>An orthographic camera looking down the z axis.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = position - transform.position;
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
    }

    public sealed class AudioClip : Object
    {
        public float length = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] private float playedAt = float.NegativeInfinity;

        public bool isPlaying => loop ? !float.IsNegativeInfinity(playedAt) : Time.time - playedAt < (clip == null ? 0f : clip.length);

        public void Play() => playedAt = Time.time;

        public void Stop() => playedAt = float.NegativeInfinity;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
