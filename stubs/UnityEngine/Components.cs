// Stand-in for the Unity engine: the engine components and assets the game uses. No rendering and
// no sound: art is a blank placeholder, and audio records what it would play.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class AudioClip : Object { }
    public class Sprite : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    /// <summary>Keeps the parameters and the state played; no animation runs.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1;
        public string state;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void Play(string stateName) { state = stateName; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public readonly List<AudioClip> played = new List<AudioClip>();
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { played.Add(clip); }
        public void Play() { played.Add(clip); isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Records whether it plays; no particles.</summary>
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }
    public class RenderTexture : Texture { }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
