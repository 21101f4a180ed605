// Stand-in for UnityEngine's asset and media types as plain state: textures, materials, sprites, audio, particles, lights.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }

        public int anisoLevel { get; set; }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>
    /// A render target's size and settings; nothing is rendered into it.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public int antiAliasing { get; set; } = 1;

        public bool autoGenerateMips { get; set; } = true;
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public enum FilterMode
    {
        Trilinear
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    /// <summary>
    /// Shader properties kept by name.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public void SetVector(string name, Vector4 vector)
        {
            vectors[name] = vector;
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(name, out Vector4 v) ? v : default(Vector4);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Play state only; no sound is made.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// No particles are drawn: Play and Stop do nothing.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Nothing to clear: no particles are simulated.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class Light : Behaviour
    {
        public Rendering.LightShadowResolution shadowResolution { get; set; } = Rendering.LightShadowResolution.FromQualitySettings;
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }

        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
    }

    public enum ShadowResolution
    {
        Low,
        Medium,
        High,
        VeryHigh
    }

    /// <summary>
    /// Plain data object made with CreateInstance.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution
    {
        FromQualitySettings = -1,
        Low,
        Medium,
        High,
        VeryHigh
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = World.sceneIndex };
        }
    }
}
