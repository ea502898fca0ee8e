// Stand-in for the engine's video package (UnityEngine.Video): VideoClip and a VideoPlayer whose frame advances while it plays.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        ulong frames;
        double rate;

        VideoClip() { }
        /// <summary>Stand-in: a clip of that many frames at that rate, as an imported video would be.</summary>
        public VideoClip(string name, ulong frameCount, double frameRate) { this.name = name; frames = frameCount; rate = frameRate; }

        public ulong frameCount => frames;
        public double frameRate => rate;
        public double length => rate > 0 ? frames / rate : 0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        [NonSerialized] bool playing, paused, shown;
        [NonSerialized] double position;

        public VideoClip clip;
        public bool playOnAwake = true;
        public bool isLooping;

        public bool isPlaying => playing && !paused;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public float frameRate => clip != null ? (float)clip.frameRate : 0f;
        public double length => clip != null ? clip.length : 0;
        public double time { get => position; set { position = Math.Max(0, value); shown = true; } }
        // The frame shown: -1 until the first one is, then the time × frame rate.
        public long frame
        {
            get => shown ? Math.Min((long)Math.Floor(position * frameRate + 1e-6), Math.Max(0, (long)frameCount - 1)) : -1;
            set => time = frameRate > 0 ? value / (double)frameRate : 0;
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            paused = false;
        }

        public void Stop() { playing = paused = shown = false; position = 0; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        internal override void EngineFrame()
        {
            if (!isPlaying || !enabled) return;
            if (!shown) { shown = true; return; }
            position += Time.deltaTime;
            if (position * frameRate + 1e-6 < frameCount) return;
            if (isLooping && length > 0) position %= length;
            else
            {
                position = length;
                playing = false;
            }
        }
    }
}
