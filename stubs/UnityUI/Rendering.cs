// Stand-in for Unity's rendering components (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer, LineRenderer,
// TextMesh, ParticleSystem) and assets (Sprite, Material, Shader): plain state, nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // Stand-in: the size in pixels a loader gives a sprite (SetNativeSize reads it); blank placeholders have none.
        public Rect rect { get; set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader with that name here, even for a name no shader has, whereas
        /// Unity returns null then.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }
        public void SetPositions(Vector3[] points)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) positions[i] = points[i];
        }
    }

    [RequireComponent(typeof(MeshRenderer))]  // as Unity's: it is drawn by its MeshRenderer
    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class ParticleSystem : Component
    {
        float startSizeValue = 1, startRotationValue;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        /// <summary>
        /// Only marks the system as playing; Unity's Play also starts the particle systems of its
        /// children by default.
        /// </summary>
        public void Play() { isPlaying = true; }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startSize
            {
                get => system.startSizeValue;
                set => system.startSizeValue = value.constant;
            }
            public MinMaxCurve startRotation
            {
                get => system.startRotationValue;
                set => system.startRotationValue = value.constant;
            }
        }
    }
}
