// Stand-in for the Unity engine (rendering): renderers, materials, shaders, textures, sprites and lights as data
// holders that keep what the scripts and the prefabs set. Nothing is drawn (Gizmos included).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value }.Concat(sharedMaterials.Skip(1)).ToArray();
        }

        // As in Unity, reading material(s) gives this renderer its own copies of materials it does not own yet.
        public Material material
        {
            get => materials.FirstOrDefault();
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                if (sharedMaterials.Any(m => m != null && m.owner != this))
                    sharedMaterials = sharedMaterials.Select(m => m == null || m.owner == this ? m : new Material(m) { owner = this }).ToArray();
                return sharedMaterials.ToArray();
            }
            set => sharedMaterials = value.ToArray();
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component { }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Renderer owner;

        Material() { }
        public Material(Material source)
        {
            name = source.name.EndsWith(" (Instance)") ? source.name : source.name + " (Instance)";
            shader = source.shader;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        // Every shader the scripts name exists; the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        // Nothing is drawn, so there is no pixel memory to set up.
        public bool Create() => true;
    }

    public class Sprite : Object { }

    // Editor-only drawing helpers; the game never shows them, so only the colour is kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum LightType { Directional = 1, Point = 2 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
    }
}
