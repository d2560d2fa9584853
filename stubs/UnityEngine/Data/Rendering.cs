// Engine stand-in: renderers, materials and shaders (data holders; nothing is drawn). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        /// <summary>
        /// Same value as material here; Unity's material getter instead hands out a per-renderer
        /// copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class Shader : Object
    {
        public Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Never null here; Unity gives null for a shader name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader(name); }

        public static void SetGlobalColor(string propertyName, Color color) { }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = Object.IsNull(shader) ? "Material" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;


    }
}
