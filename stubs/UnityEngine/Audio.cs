// Stand-in for the engine's audio: AudioClip, AudioSource (playback time, one-shots, custom curves) and AudioListener.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Custom }
    public enum AudioSourceCurveType { CustomRolloff }

    /// <summary>
    /// Only the name, sample count and frequency are kept. Channels are checked but not stored,
    /// stream is ignored, and there is no sample data, unlike Unity's clips.
    /// </summary>
    public sealed class AudioClip : Object
    {
        int sampleCount, sampleRate;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Samples, channels and frequency must be positive");
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }

        public float length => sampleRate > 0 ? (float)sampleCount / sampleRate : 0f;
    }

    public class AudioListener : Behaviour { }

    /// <summary>
    /// No sound is made in this stub. Playback only moves a time by deltaTime times pitch, and
    /// volume, spatialBlend, dopplerLevel, maxDistance and rolloffMode are stored but never read,
    /// whereas Unity mixes them into what is heard.
    /// </summary>
    public class AudioSource : Behaviour
    {
        AudioClip clipField;
        float volumeField = 1f;
        AnimationCurve[] customCurves =
        {
            AnimationCurve.Linear(0f, 1f, 1f, 0f), new AnimationCurve(new Keyframe(0f, 0f)),
            new AnimationCurve(new Keyframe(0f, 1f)), new AnimationCurve(new Keyframe(0f, 0f)),
        };
        [NonSerialized] bool playing, paused, destroyWhenDone;
        [NonSerialized] double position;

        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;

        // A new clip stops what was playing.
        public AudioClip clip
        {
            get => clipField;
            set { if (value != clipField) Stop(); clipField = value; }
        }
        public float volume { get => volumeField; set => volumeField = Mathf.Clamp01(value); }
        public bool isPlaying => playing && !paused;
        public float time
        {
            get => (float)position;
            set => position = Mathf.Clamp(value, 0f, clipField != null ? clipField.length : 0f);
        }

        // Resumes a paused source; a playing or finished one starts again from 0, a stopped one from its time.
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clipField == null) return;
            if (isPlaying || position >= clipField.length) position = 0;
            playing = true;
            paused = false;
        }

        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = paused = false; position = 0; }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => customCurves[(int)type] = new AnimationCurve(curve.keys);
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => new AnimationCurve(customCurves[(int)type].keys);

        // Plays the clip from a new "One shot audio" object at the point, which goes away at the clip's end.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.destroyWhenDone = true;
            source.Play();
        }

        void OnEnable() { if (playOnAwake && clipField != null) Play(); }
        void OnDisable() => Stop();

        internal override void EngineFrame()
        {
            if (!isPlaying || !enabled || clipField == null) return;
            double length = clipField.length;
            position = Math.Max(0, position + Time.deltaTime * pitch);
            if (position < length) return;
            if (loop && length > 0) position %= length;
            else
            {
                position = length;
                playing = false;
                if (destroyWhenDone) Destroy(gameObject);
            }
        }
    }
}
