// Stand-in for the Unity engine: renderers, materials, shaders, meshes, textures, sprites, canvas, lights (plain state).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes,
        BlendProbesAndSkybox,
        Simple
    }
}

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>Every shader name is taken as present: the same placeholder comes back for a name.</summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => _properties.TryGetValue("_MainTex", out object value) ? (Texture)value : null;
            set => _properties["_MainTex"] = value;
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);

        public void SetColor(string name, Color value) => _properties[name] = value;

        public Color GetColor(string name) => _properties.TryGetValue(name, out object value) ? (Color)value : Color.white;

        public void SetFloat(string name, float value) => _properties[name] = value;

        public void SetTextureOffset(string name, Vector2 value) => _properties[name + "_ST"] = value;

        public Vector2 GetTextureOffset(string name) => _properties.TryGetValue(name + "_ST", out object value) ? (Vector2)value : Vector2.zero;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity uploads the texture's pixels to the GPU here.
        /// </summary>
        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>Nothing is rendered, so there are no pixels to read.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>Packs the textures in rows (at most 2048 wide), resizes this texture to hold them and
        /// returns their places in UV coordinates.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            // No pixels are copied and nothing is scaled down, so the height keeps growing with
            // the rows; Unity copies the pixels into the atlas and shrinks the textures when they
            // exceed its maximum atlas size.
            var places = new Rect[textures.Length];
            int x = 0;
            int y = 0;
            int rowHeight = 0;
            int usedWidth = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                int w = textures[i].width;
                int h = textures[i].height;
                if (x > 0 && x + w > 2048)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places[i] = new Rect(x, y, w, h);
                usedWidth = Math.Max(usedWidth, x + w);
                rowHeight = Math.Max(rowHeight, h);
                x += w + padding;
            }
            width = Math.Max(1, usedWidth);
            height = Math.Max(1, y + rowHeight);
            return places.Select(r => new Rect(r.x / width, r.y / height, r.width / width, r.height / height)).ToArray();
        }
    }

    public static class ImageConversion
    {
        /// <summary>A PNG of the texture's size; its pixels are transparent black, as nothing is drawn.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = Math.Max(1, tex.width);
            int h = Math.Max(1, tex.height);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, w);
            WriteBigEndian(header, 4, h);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                zlib.Write(new byte[(w * 4 + 1) * h]);
            }
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            var chunk = new byte[body.Length + 12];
            WriteBigEndian(chunk, 0, body.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            body.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(chunk, chunk.Length - 4, (int)~crc);
            png.Write(chunk);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Makes a new texture on each call, while Unity hands out pooled temporary textures, which
        /// ReleaseTemporary returns to the pool; here ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Graphics
    {
        /// <summary>
        /// Nothing is copied into dest here, unlike Unity, which draws the source into it through
        /// the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount => _vertices.Length;

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                if (value.Any(i => i < 0 || i >= _vertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                _triangles = (int[])value.Clone();
            }
        }

        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToArray();

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            colors = new Color[0];
            bounds = default(Bounds);
        }

        /// <summary>
        /// Empty in this stub, while Unity reorders the mesh data for rendering.
        /// </summary>
        public void Optimize()
        {
        }

        /// <summary>
        /// Empty in this stub: no normals are kept, while Unity computes them from the triangles
        /// and vertices.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default(Bounds);
                return;
            }
            Vector3 min = _vertices[0];
            Vector3 max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    /// <summary>A renderer has its material, as the prefabs' renderers do.</summary>
    public class Renderer : Component
    {
        private Material[] _materials = { new Material((Shader)null) };

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        /// <summary>A point box at the object's position: nothing has a drawn size.</summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>
        /// Only the array is copied, so callers share the stored materials, while Unity's getter
        /// gives the renderer its own instances of shared materials.
        /// </summary>
        public Material[] materials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        /// <summary>
        /// Returns the stored material itself, whereas Unity's getter first replaces a shared
        /// material with a copy owned by this renderer.
        /// </summary>
        public Material material
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => _materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class GUIUtility
    {
        /// <summary>
        /// Kept only in memory, unlike Unity, which reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
