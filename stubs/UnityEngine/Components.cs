// Stand-in for the Unity engine: the engine components and assets the game uses. No rendering and
// no sound: art is a blank placeholder, and audio records what it would play.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    /// <summary>An animation of the scene's: poses the animated object at a time of its state, in seconds.</summary>
    public class AnimationClip : Object
    {
        public System.Action<Transform, float> sample;
    }

    /// <summary>Keeps the state played. While enabled, each frame advances the
    /// playing state by speed × frame time and poses the object through the scene's clip of that name.</summary>
    public sealed class Animator : Behaviour
    {
        public float speed = 1;
        public string state;
        public List<AnimationClip> clips = new List<AnimationClip>();
        float time;
        public void SetBool(string name, bool value) { }
        public void Play(string stateName) { if (state != stateName) time = 0; state = stateName; }

        internal void Advance()
        {
            time += speed * Time.deltaTime;
            clips.Find(c => c.name == state)?.sample(transform, time);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { played.Add(clip); }
        public void Play() { played.Add(clip); }
        public void Stop() { }
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, straight between them; a curve with no keys gives 0.</summary>
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>No particles.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct ShapeModule
        {
            public float radius;
            public Vector3 rotation, position;
        }

        public ShapeModule shape;
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }

    /// <summary>Renders nothing: OnRenderImage is never sent.</summary>
    public sealed class Camera : Behaviour { }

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
