// Stand-in for the Unity engine (it can't be had here): rendering data (shaders, materials, textures, meshes, renderers, lights, particles, LODs) and physics components; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new();
        static readonly Dictionary<string, int> s_Ids = new();
        static readonly Dictionary<int, string> s_Names = new();

        Shader() { }

        /// One shared instance per name.
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // Unlike Unity, where Find gives null for a shader that doesn't exist, an unknown
                // name here creates and stores a new instance, so the result is never null.
                if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out var id)) { s_Ids[name] = id = s_Ids.Count + 1; s_Names[id] = name; }
                return id;
            }
        }

        internal static string IdToName(int id) { lock (s_Ids) return s_Names.TryGetValue(id, out var n) ? n : null; }
    }

    public class Material : Object
    {
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex"), s_Color = Shader.PropertyToID("_Color");
        readonly Dictionary<int, Color> m_Colors = new();
        readonly Dictionary<int, Texture> m_Textures = new();

        public Material(Shader shader) { this.shader = shader; }
        /// Copies shader, name and all properties.
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Unity answers HasProperty from the properties the shader declares; here it is true only
        /// once a color or texture has been set under that id, so a fresh material has none.
        /// </summary>
        public bool HasProperty(int id) => m_Colors.ContainsKey(id) || m_Textures.ContainsKey(id);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public Color GetColor(int id) => m_Colors.TryGetValue(id, out var c) ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => m_Colors[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => m_Textures.TryGetValue(id, out var t) ? t : null;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public void SetTexture(int id, Texture value) => m_Textures[id] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        /// <summary>
        /// Unity lists the texture properties the shader declares; this stub lists only the ids
        /// that have been given a texture through SetTexture or copied from a source material.
        /// </summary>
        public string[] GetTexturePropertyNames() => m_Textures.Keys.Select(Shader.IdToName).ToArray();
    }

    public class Texture : Object
    {
        [SerializeField] int m_Width, m_Height;
        protected Texture() { }
        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        Sprite() { }
        /// <summary>
        /// The rect and pivot are ignored and only the texture is kept, whereas a Unity sprite
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { m_Texture = texture };
        public Texture2D texture => m_Texture;
    }

    public class Mesh : Object
    {
        [SerializeField] Bounds m_Bounds;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// Gets and sets copies of the array.
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value is null ? new Material[0] : (Material[])value.Clone();
        }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class Light : Behaviour
    {
        [SerializeField] float m_Range = 10f;
        public float range { get => m_Range; set => m_Range = value; }
    }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public class ParticleSystem : Component
    {
        [SerializeField] ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;

        public MainModule main => new(this);

        /// Writes through to its system, like Unity's modules.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public ParticleSystemScalingMode scalingMode
            {
                get => m_System.m_ScalingMode;
                set => m_System.m_ScalingMode = value;
            }
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        [SerializeField] LOD[] m_LODs = new LOD[0];
        public LOD[] GetLODs() => m_LODs.Select(l => new LOD(l.screenRelativeTransitionHeight, (Renderer[])l.renderers?.Clone())).ToArray();
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class Rigidbody : Component { }
}
