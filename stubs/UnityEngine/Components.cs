// Stand-in for Unity's camera, rendering, audio, animation and particle components and assets.
// Nothing is drawn or heard: each keeps its state (playing, volume, mute) for the code to read.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float aspect => Screen.width / (float)Screen.height;
        public static Camera main =>
            Engine.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g._components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float f = 1f / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (System.Math.Abs(local.z) < 1e-6f) local.z = 1e-6f;
            float x = local.x * f / aspect / local.z, y = local.y * f / local.z;
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
        }
        public Ray ScreenPointToRay(Vector3 screen)
        {
            float t = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (screen.x / Screen.width * 2 - 1) * t * aspect, y = (screen.y / Screen.height * 2 - 1) * t;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Font : Object { }
    public class Material : Object
    {
        public Texture mainTexture;
    }
    public class Mesh : Object { }
    public class TextAsset : Object
    {
        public string text;
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        Material _material;
        /// <summary>
        /// Creates a new Material when none is set. Unity returns null in that case.
        /// </summary>
        public Material sharedMaterial { get => _material ??= new Material(); set => _material = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
    public class TrailRenderer : Renderer { }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Emits nothing and does not change isPlaying here. Unity spawns the given number of
        /// particles.
        /// </summary>
        public void Emit(int count) { }
    }
    public class ParticleSystemRenderer : Renderer { public float lengthScale = 2f; }

    public class AudioClip : Object { public float length; }
    public enum AudioRolloffMode { Logarithmic, Linear }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, ignoreListenerPause, ignoreListenerVolume;
        public float volume = 1f, pitch = 1f, spatialBlend = 1f, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }
    public static class AudioListener
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AnimationState
    {
        public float time, speed = 1f, normalizedTime;
    }
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        /// <summary>
        /// An unknown name creates a new state here, and Play always returns true. Unity gives null
        /// for a clip that does not exist, and its Play returns false when the clip cannot be
        /// played.
        /// </summary>
        public AnimationState this[string name] => _states.TryGetValue(name, out var s) ? s : _states[name] = new AnimationState();
        public bool Play(string name) { _ = this[name]; return true; }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fade) { Play(name); }
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color fogColor, ambientSkyColor, ambientEquatorColor, ambientGroundColor, ambientLight;
        public static float fogStartDistance, fogEndDistance, ambientIntensity = 1f;
        public static Rendering.AmbientMode ambientMode;
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox, Trilight, Flat, Custom }
}
