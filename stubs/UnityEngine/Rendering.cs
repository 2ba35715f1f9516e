// Stand-in for the Unity engine's data-only parts (host program): renderers, materials, textures,
// gradients, legacy animation, particle systems with their modules as handles, and GUI labels.
// They keep what they are given; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Materials, textures, renderers, curves and particle modules only keep the values set on
    /// them, while GUI.Label records its text for the host to read back. Read these classes as
    /// storage, not as rendering.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Texture mainTexture { get; set; }

        public void SetColor(string propertyName, Color value)
        {
            m_colors[propertyName] = value;
        }

        public Color GetColor(string propertyName) => m_colors.TryGetValue(propertyName, out var value) ? value : Color.white;
    }

    public class Mesh : Object
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            m_pixels = (Color[])colors.Clone();
        }

        public Color[] GetPixels() => (Color[])m_pixels.Clone();

        public void Apply()
        {
        }
    }

    public class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Material material { get; set; }
        [field: SerializeField] public Bounds localBounds { get; set; }

        /// <summary>
        /// Here sharedMaterial and material are the same object, whereas Unity's material getter
        /// makes a per-renderer copy on first use.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }

        /// <summary>
        /// World bounds here move the local centre but keep the local size, ignoring scale and
        /// rotation, which Unity's Renderer.bounds takes into account.
        /// </summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(localBounds.center), localBounds.size);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [field: SerializeField] public Gradient colorGradient { get; set; } = new Gradient();
        [SerializeField] private Vector3[] m_positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    public enum GradientMode
    {
        Blend,
        Fixed
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_colorKeys = new GradientColorKey[0];
        [SerializeField] private GradientAlphaKey[] m_alphaKeys = new GradientAlphaKey[0];

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys => m_colorKeys;

        public GradientAlphaKey[] alphaKeys => m_alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_colorKeys = colorKeys;
            m_alphaKeys = alphaKeys;
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }

        public float value { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys.OrderBy(k => k.time).ToArray();
        }

        // Linear between keys, held flat outside them; 0 without keys.
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            var next = m_keys.FirstOrDefault(k => k.time >= time);
            var prev = m_keys.LastOrDefault(k => k.time <= time);
            if (time <= m_keys[0].time || next.time == prev.time)
            {
                return time <= m_keys[0].time ? m_keys[0].value : prev.value;
            }
            if (time >= m_keys[m_keys.Length - 1].time)
            {
                return m_keys[m_keys.Length - 1].value;
            }
            return Mathf.Lerp(prev.value, next.value, (time - prev.time) / (next.time - prev.time));
        }
    }

    public class AnimationClip : Object
    {
        public bool legacy { get; set; }

        /// <summary>
        /// The curve is ignored in this stub, while Unity adds it to the clip.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
        }
    }

    public class Animation : Component
    {
        [field: SerializeField] public AnimationClip clip { get; set; }
        private readonly Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
        private string m_playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips[newName] = clip;
        }

        // Records the clip played last; nothing moves.
        public void Play(string animation)
        {
            m_playing = animation;
        }

        public bool IsPlaying(string animation) => m_playing == animation;

        public void Stop()
        {
            m_playing = null;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_startColor = Color.white;
        [SerializeField] private MinMaxCurve m_startSizeX = 1f;
        [SerializeField] private MinMaxCurve m_startSizeY = 1f;
        [SerializeField] private MinMaxCurve m_startSizeZ = 1f;
        [SerializeField] private Mesh m_shapeMesh;
        [SerializeField] private Vector3 m_shapeScale = Vector3.one;
        [SerializeField] private Burst[] m_bursts = new Burst[0];

        public MainModule main => new MainModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public EmissionModule emission => new EmissionModule(this);

        // The modules are handles: a copy still changes its system.
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxGradient startColor { get => m_system.m_startColor; set => m_system.m_startColor = value; }

            public MinMaxCurve startSizeX { get => m_system.m_startSizeX; set => m_system.m_startSizeX = value; }

            public MinMaxCurve startSizeY { get => m_system.m_startSizeY; set => m_system.m_startSizeY = value; }

            public MinMaxCurve startSizeZ { get => m_system.m_startSizeZ; set => m_system.m_startSizeZ = value; }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public Mesh mesh { get => m_system.m_shapeMesh; set => m_system.m_shapeMesh = value; }

            public Vector3 scale { get => m_system.m_shapeScale; set => m_system.m_shapeScale = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public void SetBursts(Burst[] bursts)
            {
                m_system.m_bursts = (Burst[])bursts.Clone();
            }
        }

        public struct Burst
        {
            public Burst(float time, MinMaxCurve count)
            {
                this.time = time;
                this.count = count;
            }

            public float time { get; set; }

            public MinMaxCurve count { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        internal static readonly List<string> s_labels = new List<string>();

        // The labels drawn in the last frame, for the host's screen.
        public static string[] shownLabels => s_labels.ToArray();

        /// <summary>
        /// Only the text is recorded here; position and style are ignored, where Unity would draw
        /// the label.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            s_labels.Add(text);
        }
    }
}
