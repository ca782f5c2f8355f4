// Stand-in for Unity (UnityEngine audio, UnityEngine.Audio): silent clips, sources that know when they play, mixers with exposed floats.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Create keeps only the name and the length, lengthSamples / frequency as in Unity;
        /// channels and stream are ignored, and the clip holds no samples.
        /// </summary>
        public float length { get; private set; }
        // Unity's factory; length = lengthSamples / frequency seconds
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // isPlaying: from Play until Stop, or until the clip's length of unscaled time has passed (unless loop).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        double started;

        /// <summary>
        /// Pitch is ignored here, so playback ends after clip.length at any pitch; in Unity a pitch
        /// of 2 halves that time.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Engine.unscaledTime - started < clip.length);
        public void Play()
        {
            if (clip == null) return;
            playing = true;
            started = Engine.unscaledTime;
        }
        public void Stop() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    // Made by the host: new AudioMixer("Main"), AddGroup("Effect"), Expose("musicVolume", 0).
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> groups = new();
        readonly Dictionary<string, float> defaults = new(), values = new();

        public AudioMixer(string name = "AudioMixer")
        {
            this.name = name;
            AddGroup("Master");
        }
        public AudioMixerGroup AddGroup(string groupName)
        {
            var g = new AudioMixerGroup { name = groupName, audioMixer = this, path = groups.Count == 0 ? groupName : "Master/" + groupName };
            groups.Add(g);
            return g;
        }
        public void Expose(string parameter, float defaultValue) => defaults[parameter] = defaultValue;

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => g.path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        public bool GetFloat(string name, out float value)
        {
            value = 0;
            if (!defaults.TryGetValue(name, out var d)) return false;
            value = values.TryGetValue(name, out var v) ? v : d;
            return true;
        }
        public bool SetFloat(string name, float value)
        {
            if (!defaults.ContainsKey(name)) return false;
            values[name] = value;
            return true;
        }
        public bool ClearFloat(string name)
        {
            if (!defaults.ContainsKey(name)) return false;
            values.Remove(name);
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
        public AudioMixer audioMixer { get; internal set; }
    }
}
