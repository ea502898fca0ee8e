// Stand-in for the engine's rendering objects: textures (pixels, bilinear sampling, PNG), sprites, materials,
// renderers, cameras, lights and render settings. Nothing is drawn; each object holds its values to be read.
using System;
using System.Collections.Generic;
using System.Linq;
using BigGustave;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGB24, RGBA32, ARGB32 }
    public enum RenderTextureFormat { ARGB32, ARGBHalf, ARGBFloat, R8, RHalf, RFloat, Depth }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Reset(width, height, textureFormat);

        internal void Reset(int w, int h, TextureFormat f)
        {
            width = w;
            height = h;
            format = f;
            pixels = new Color32[w * h];
        }

        Color32 Stored(Color32 c) => format == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c;
        int Wrap(int i, int n) => wrapMode == TextureWrapMode.Clamp ? Math.Clamp(i, 0, n - 1) : (i % n + n) % n;
        int Index(int x, int y) => Wrap(y, height) * width + Wrap(x, width);

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = Stored(color);
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        // Blends the four nearest texel centres; coordinates outside 0..1 follow wrapMode.
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(bottom, top, fy);
        }

        /// <summary>Uploads to the GPU in the engine; headless the pixels are already where they are read.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        internal Color32 Raw(int x, int y) => pixels[y * width + x];
        internal void SetRaw(int x, int y, Color32 c) => pixels[y * width + x] = Stored(c);
    }

    public static class ImageConversion
    {
        // PNG rows run top-down, texture rows bottom-up. Always RGBA: BigGustave writes RGB images of few
        // colours as palette PNGs that it cannot read back.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            PngBuilder png = PngBuilder.Create(tex.width, tex.height, true);
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = tex.Raw(x, y);
                    png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, tex.height - 1 - y);
                }
            return png.Save(new PngBuilder.SaveOptions());
        }

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            Png png;
            try { png = Png.Open(data, (IChunkVisitor)null); }
            catch (Exception) { return false; }
            tex.Reset(png.Width, png.Height, tex.format);
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    tex.SetRaw(x, y, new Color32(p.R, p.G, p.B, p.A));
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly (RenderTextureFormat format, GraphicsFormat graphics)[] formats =
        {
            (RenderTextureFormat.ARGB32, GraphicsFormat.R8G8B8A8_UNorm), (RenderTextureFormat.ARGB32, GraphicsFormat.R8G8B8A8_SRGB),
            (RenderTextureFormat.ARGBHalf, GraphicsFormat.R16G16B16A16_SFloat), (RenderTextureFormat.ARGBFloat, GraphicsFormat.R32G32B32A32_SFloat),
            (RenderTextureFormat.R8, GraphicsFormat.R8_UNorm), (RenderTextureFormat.RHalf, GraphicsFormat.R16_SFloat),
            (RenderTextureFormat.RFloat, GraphicsFormat.R32_SFloat), (RenderTextureFormat.Depth, GraphicsFormat.None),
        };

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public GraphicsFormat graphicsFormat { get; set; }
        public RenderTextureFormat format
        {
            get => formats.First(f => f.graphics == graphicsFormat).format;
            set => graphicsFormat = formats.First(f => f.format == value).graphics;
        }
        /// <summary>Stand-in: the colour the texture holds, set by GL.Clear and carried over by a plain Blit.</summary>
        public Color storedColor { get; internal set; }

        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, GraphicsFormat.None)
            => this.format = format;
        public RenderTexture(int width, int height, int depth, GraphicsFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            graphicsFormat = format;
        }

        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; } // in pixels from the rect's corner
        public float pixelsPerUnit { get; private set; }

        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        Shader() { }
        /// <summary>There is no shader list headless: every name finds its one shader.</summary>
        public static Shader Find(string name)
            => found.TryGetValue(name, out Shader s) && s ? s : found[name] = new Shader { name = name };
    }

    public class Material : Object
    {
        // Properties by name: floats, colours and vectors (as Vector4), textures.
        Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader { get; set; }

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        string ColorName => properties.ContainsKey("_BaseColor") ? "_BaseColor" : "_Color";
        public Color color { get => GetColor(ColorName); set => SetColor(ColorName, value); }

        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => properties[name] = (Vector4)value;
        public Color GetColor(string name) => GetVector(name);
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public Vector4 GetVector(string name) => properties.TryGetValue(name, out object v) && v is Vector4 c ? c : Vector4.zero;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out object v) ? v as Texture : null;
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public uint renderingLayerMask { get; set; } = 1;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        // Reading material(s) gives this renderer its own copy of each shared material, once.
        Material Own(int i)
        {
            Material m = shared[i];
            if (!m || owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            owned.Add(copy);
            return shared[i] = copy;
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = value == null ? new Material[0] : (Material[])value.Clone();
        }
        public Material material
        {
            get => shared.Length > 0 ? Own(0) : null;
            set { sharedMaterial = value; if (value) owned.Add(value); }
        }
        public Material[] materials
        {
            get => Enumerable.Range(0, shared.Length).Select(Own).ToArray();
            set { sharedMaterials = value; foreach (Material m in shared) if (m) owned.Add(m); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        float aspectSet;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        // Width over height of the target texture, else of the screen, unless set.
        public float aspect
        {
            get => aspectSet > 0f ? aspectSet : targetTexture ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
            set => aspectSet = value;
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => Engine.SceneObjects()
            .Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponents<Camera>().FirstOrDefault(c => c.enabled))
            .FirstOrDefault(c => c != null);

        // Perspective ray through a viewport point (0..1 on x and y), starting on the near plane.
        public Ray ViewportPointToRay(Vector3 position)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((2f * position.x - 1f) * t * aspect, (2f * position.y - 1f) * t, 1f) * nearClipPlane;
            Transform tr = transform;
            return new Ray(tr.position + tr.rotation * local, tr.rotation * local);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        public int renderingLayerMask { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }
    }

    public sealed class LightingSettings : Object { }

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
        LOD[] lods = new LOD[0];
        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] value) => lods = (LOD[])value.Clone();
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            if (clearColor && RenderTexture.active) RenderTexture.active.storedColor = backgroundColor;
        }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn: without a material, dest takes the source's colour.</summary>
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (!dest) return;
            if (!mat && source is RenderTexture rt) dest.storedColor = rt.storedColor;
        }
    }

    /// <summary>Editor drawing: nothing to draw headless.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
