// Stand-in for the Unity engine (not Unity itself): textures are real pixel arrays and atlases are
// really packed; cameras convert between screen and world; everything that would draw keeps its
// state and draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's textures, materials, renderers, cameras, lights and animation. Textures
    /// hold real pixel arrays and PackTextures really copies them into an atlas. Cameras map
    /// between screen and world with their field of view and the screen size. Drawing calls only
    /// keep state and draw nothing.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        /// <summary>
        /// This is the object's hash code, not a handle to a texture in graphics memory.
        /// </summary>
        public int GetNativeTextureID() { return GetHashCode(); }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        /// <summary>
        /// The format and mipmap arguments are ignored, and the pixels stay unallocated until they
        /// are first read or set.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>An opaque white picture named after what it stands for (the engine's stand-in for art).</summary>
        public static Texture2D Placeholder(string name, int width = 64, int height = 64)
        {
            var tex = new Texture2D(width, height) { name = name };
            tex.m_pixels = new Color32[width * height];
            for (int i = 0; i < tex.m_pixels.Length; i++) tex.m_pixels[i] = new Color32(255, 255, 255, 255);
            return tex;
        }

        public Color32[] GetPixels32()
        {
            if (m_pixels == null) m_pixels = new Color32[width * height];
            return (Color32[])m_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("SetPixels32: wrong number of pixels");
            m_pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// In Unity this uploads the pixels to the graphics card; here it does nothing because the
        /// pixel array is already the texture.
        /// </summary>
        public void Apply() { }

        /// <summary>Packs the textures into this one (shelf packing) and returns each one's rect in UV space.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int nAtlasWidth = 1;
            foreach (Texture2D t in textures) nAtlasWidth = Math.Max(nAtlasWidth, t.width + padding);
            nAtlasWidth = Math.Min(Math.Max(NextPow2(nAtlasWidth), 1024), Math.Max(maximumAtlasSize, NextPow2(nAtlasWidth)));

            var order = new List<int>();
            for (int i = 0; i < textures.Length; i++) order.Add(i);
            order.Sort((a, b) => textures[b].height.CompareTo(textures[a].height));

            var pos = new (int x, int y)[textures.Length];
            int x = 0, y = 0, shelf = 0;
            foreach (int i in order)
            {
                Texture2D t = textures[i];
                if (x + t.width > nAtlasWidth) { x = 0; y += shelf + padding; shelf = 0; }
                pos[i] = (x, y);
                x += t.width + padding;
                shelf = Math.Max(shelf, t.height);
            }
            // The atlas height is not capped by maximumAtlasSize, and the textures are never
            // scaled down, whereas Unity shrinks them when they do not fit.
            int nAtlasHeight = NextPow2(Math.Max(1, y + shelf));

            width = nAtlasWidth;
            height = nAtlasHeight;
            m_pixels = new Color32[width * height];
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                Color32[] src = t.GetPixels32();
                for (int row = 0; row < t.height; row++)
                    Array.Copy(src, row * t.width, m_pixels, (pos[i].y + row) * width + pos[i].x, t.width);
                rects[i] = new Rect((float)pos[i].x / width, (float)pos[i].y / height, (float)t.width / width, (float)t.height / height);
            }
            return rects;
        }

        private static int NextPow2(int n)
        {
            int p = 1;
            while (p < n) p <<= 1;
            return p;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new shader, even for an unknown name, whereas Unity returns
        /// null.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Only _Color and _MainTex are kept; any other property name is ignored, whereas Unity
        /// stores it on the material.
        /// </summary>
        public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
        public void SetTexture(string propertyName, Texture value) { if (propertyName == "_MainTex") mainTexture = value; }
        public bool SetPass(int pass) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
    }

    public class Renderer : Component
    {
        private Material m_material;
        public bool enabled = true;
        public Material sharedMaterial;
        public Material material
        {
            get { if (m_material == null) m_material = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return m_material; }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float shadowStrength = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Matrix4x4 projectionMatrix
        {
            // This always gives a perspective matrix, even when orthographic is set, whereas Unity
            // gives an orthographic projection in that case.
            get { return Matrix4x4.Perspective(fieldOfView, Aspect, nearClipPlane, farClipPlane); }
        }

        public static Camera main { get { return GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>(); } }
        public static Camera mainCamera { get { return main; } }

        private float Aspect { get { return (float)Screen.width / Screen.height; } }
        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        /// <summary>Screen pixels (origin bottom-left) and z = distance in front of the camera, to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeightAt(p.z), w = h * Aspect;
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            return transform.TransformPoint(new Vector3(nx * w, ny * h, p.z));
        }

        /// <summary>World to screen pixels (origin bottom-left); z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 local = inv * (p - transform.position);
            float h = HalfHeightAt(local.z), w = h * Aspect;
            if (h == 0) return new Vector3(0, 0, local.z);
            return new Vector3((local.x / w + 1) * 0.5f * Screen.width, (local.y / h + 1) * 0.5f * Screen.height, local.z);
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
        }

        private Particle[] m_particles = new Particle[0];
        public void SetParticles(Particle[] particles, int size) { m_particles = new Particle[size]; Array.Copy(particles, m_particles, size); }
        public void Play() { }
        public void Stop() { }
        public void Clear() { m_particles = new Particle[0]; }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float normalizedSpeed = 1f;
        public float time;
        public float weight;
        public bool enabled;
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        public string Playing { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                if (!m_states.TryGetValue(name, out AnimationState s)) m_states[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool isPlaying { get { return Playing != null; } }
        /// <summary>
        /// Play with no name starts nothing here and only reports whether a clip name is set. No
        /// animation time ever advances, and CrossFade and Blend do not fade.
        /// </summary>
        public bool Play() { return Playing != null; }
        public bool Play(string name) { Playing = name; this[name].time = 0; return true; }
        public void CrossFade(string name) { Playing = name; }
        public void CrossFade(string name, float fadeLength) { Playing = name; }
        public void Blend(string name, float targetWeight, float fadeLength) { this[name].weight = targetWeight; }
        public void Blend(string name) { this[name].weight = 1f; }
        public void Rewind(string name) { this[name].time = 0; }
        public void Rewind() { foreach (AnimationState s in m_states.Values) s.time = 0; }
        public void Stop() { Playing = null; }
    }
}
