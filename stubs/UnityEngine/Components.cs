// Stand-in for the Unity engine: audio, animator, camera, light, renderers, materials, textures and
// particle systems. They keep their values only: nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    /// <summary>Keeps clip, pitch, volume and whether it plays; one-shots are counted.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        [NonSerialized] public bool isPlaying;
        /// <summary>How many PlayOneShot calls were made.</summary>
        [NonSerialized] public int OneShotCount;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => OneShotCount++;
    }

    /// <summary>A trigger plays the clip the scene gave for it, if any: what the clip shows, hides or calls.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The last trigger set.</summary>
        [NonSerialized] public string LastTrigger;
        [NonSerialized] public readonly Dictionary<string, Action> Clips = new Dictionary<string, Action>();

        public void SetTrigger(string name)
        {
            LastTrigger = name;
            if (Clips.TryGetValue(name, out var clip)) clip();
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;

        /// <summary>The first enabled live camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material m_Material;

        /// <summary>This renderer's own material, made on first access.</summary>
        public Material material => m_Material ??= new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    /// <summary>Shader properties by name; color is "_Color".</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var c) ? c : default;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Keeps play state and the module values; nothing is emitted.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;
        MinMaxGradient m_StartColor;
        Transform m_CustomSimulationSpace;
        MinMaxCurve m_RateOverTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Emit(int count) { }

        /// <summary>A view that writes through to its system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }

            public Transform customSimulationSpace { set => m_System.m_CustomSimulationSpace = value; }
        }

        /// <summary>A view that writes through to its system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rateOverTime { set => m_System.m_RateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }
}
