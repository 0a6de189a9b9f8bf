// Stand-in for the engine's presentation components (UnityEngine): animator, camera, canvas, renderers, sprites and
// particle systems. Nothing is drawn or animated; each part keeps its state so a host can read it back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private float m_Speed = 1f;
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private readonly Dictionary<string, int> m_TriggerCounts = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public void Play(string stateName) => LastPlayed = stateName;
        /// <summary>
        /// Any name is stored here, whereas the engine warns about a parameter the controller does
        /// not define.
        /// </summary>
        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetTrigger(string name) { m_Triggers.Add(name); m_TriggerCounts[name] = TriggerCount(name) + 1; }
        public void ResetTrigger(string name) => m_Triggers.Remove(name);

        // Host-side readbacks.
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool v) && v;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public bool IsTriggerSet(string name) => m_Triggers.Contains(name);
        public int TriggerCount(string name) => m_TriggerCounts.TryGetValue(name, out int n) ? n : 0;
        public string LastPlayed { get; private set; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Aspect is fixed at 16:9, while the engine takes it from the screen or render target.
        /// </summary>
        private const float Aspect = 16f / 9f;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private int m_CullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        /// <summary>
        /// Both conversions treat the camera as orthographic and unrotated, so for a perspective or
        /// turned camera they give other results than the engine.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = 2f * m_OrthographicSize;
            return new Vector3(c.x + (position.x - 0.5f) * h * Aspect, c.y + (position.y - 0.5f) * h, c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = 2f * m_OrthographicSize;
            return new Vector3((position.x - c.x) / (h * Aspect) + 0.5f, (position.y - c.y) / h + 0.5f, position.z - c.z);
        }
    }

    /// <summary>
    /// Only WorldSpace is defined, so a new Canvas holds the value 0, which the engine names
    /// ScreenSpaceOverlay.
    /// </summary>
    public enum RenderMode { WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
    }

    public class Material : Object { }

    public sealed class Sprite : Object { }

    public class Renderer : Component
    {
        [SerializeField] protected bool m_Enabled = true;
        [SerializeField] protected Material m_Material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Returns the shared field, whereas the engine's getter makes and returns a per-renderer
        /// copy of the material.
        /// </summary>
        public Material material { get => m_Material; set => m_Material = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = Color.white;
        [SerializeField] private Vector3 m_ShapeScale = new Vector3(1f, 1f, 1f);
        private bool m_Playing;

        public bool isPlaying => m_Playing;
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;

        // Modules are handles onto their particle system, so setting a property on a copy writes through.
        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }
            public MinMaxGradient startColor
            {
                get => m_ParticleSystem.m_StartColor;
                set => m_ParticleSystem.m_StartColor = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal ShapeModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }
            public Vector3 scale { get => m_ParticleSystem.m_ShapeScale; set => m_ParticleSystem.m_ShapeScale = value; }
        }

        [System.Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_Color;
            public Color color { get => m_Color; set => m_Color = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { m_Color = color };
        }
    }
}
