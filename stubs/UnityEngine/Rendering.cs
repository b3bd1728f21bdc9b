// Stand-in for Unity's audio, particle and rendering components (not the real engine): plain state holders, written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain state holders for audio, particles and renderers: nothing is drawn or heard, and
    /// one-shot clips are only recorded in oneShots.
    /// </summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        [NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
        [NonSerialized] bool playing, paused;
        public bool isPlaying => playing && !paused && isActiveAndEnabled;
        public void Play() { if (isActiveAndEnabled) { playing = true; paused = false; } }
        public void Stop() => playing = paused = false;
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (!isActiveAndEnabled || clip == null) return;
            oneShots.Add(clip);
        }
    }

    public class Sprite : Object { }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera, unlike Unity, which needs the MainCamera tag.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public int particleCount;
        bool emitting = true;
        public EmissionModule emission => new EmissionModule { ps = this };
        public void Emit(int count) => particleCount += count;

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
