// Stand-in for the Unity engine: renderers, materials, sprites and textures that keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1
    }

    public enum TextureFormat
    {
        DXT1 = 10
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        // Materials this renderer made or was given; a clone starts with none (a set is not copied by Instantiate).
        private readonly HashSet<object> _own = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public bool enabled { get; set; } = true;

        // As in the engine, the first read gives this renderer its own copies of its shared materials.
        public Material[] materials
        {
            get
            {
                if (_materials.Length == 0)
                    _materials = new[] { new Material { name = "Default-Material" } };
                for (var i = 0; i < _materials.Length; i++)
                {
                    var shared = _materials[i];
                    if (shared != null && !_own.Contains(shared))
                        _own.Add(_materials[i] = new Material(shared) { name = shared.name + " (Instance)" });
                }
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = value ?? new Material[0];
                _own.UnionWith(_materials);
            }
        }

        public Material material
        {
            get => materials[0];
            set
            {
                var all = materials;
                all[0] = value;
                materials = all;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out var id))
                _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    // Property values by id; a colour never set reads white, a float 0.
    public class Material : Object
    {
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _values = new Dictionary<int, object>(source._values);
        }

        public Texture mainTexture { get => GetTexture(MainTex); set => SetTexture(MainTex, value); }

        private T Get<T>(int id, T missing) => _values.TryGetValue(id, out var v) && v is T t ? t : missing;

        public Color GetColor(int id) => Get(id, Color.white);
        public void SetColor(int id, Color value) => _values[id] = value;
        public float GetFloat(int id) => Get(id, 0f);
        public void SetFloat(int id, float value) => _values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public void SetTexture(int id, Texture value) => _values[id] = value;
        public void SetTextureOffset(string name, Vector2 value) => _values[Shader.PropertyToID(name + "_ST_Offset")] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mip chain arguments are ignored in this stub, unlike Unity, which creates
        /// the texture in that format and with or without mipmaps as asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
        }
    }

    public static class ImageConversion
    {
        // Reads the size of PNG or JPEG data; other or broken data leaves the texture as it was and gives false.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            var png = data != null && data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P';
            var jpg = data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg)
                return false;
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                // Only the width and height change here and no pixels are kept, whereas Unity also
                // loads the image's pixels into the texture.
                tex.Resize(image.Width, image.Height);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };

        private Vector2[] _vertices = new Vector2[0];
        private ushort[] _triangles = new ushort[0];

        // The mesh in local units (rect space less the pivot, over pixelsPerUnit) and its triangles, as OverrideGeometry set them.
        public Vector2[] vertices => Array.ConvertAll(_vertices, v => new Vector2((v.x - pivot.x) / pixelsPerUnit, (v.y - pivot.y) / pixelsPerUnit));
        public ushort[] triangles => (ushort[])_triangles.Clone();

        public void OverrideGeometry(Vector2[] vertices, ushort[] triangles)
        {
            _vertices = (Vector2[])vertices.Clone();
            _triangles = (ushort[])triangles.Clone();
        }
    }
}
