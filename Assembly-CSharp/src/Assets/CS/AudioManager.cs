using UnityEngine.Audio;
using UnityEngine;
using System;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    public AudioMixer audioMixer;
    public static AudioManager instance;

    /* (Awake) Initializes audio manager instance w/ correct values & from sounds in inspector */
    void Awake()
    {
        // Only the first AudioManager keeps the static instance; any later copy destroys its own
        // GameObject and returns before adding AudioSources.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            // Every source is routed to the first mixer group matching "Effect", so the mixer must
            // contain such a group or the [0] index throws.
            s.source.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Effect")[0];
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        }
    }

    /* (Play*) Method for playing some sound S */
    public void Play(string name)
    {
        // Array.Find returns null when no Sound has this name, so callers must pass a name set in
        // the inspector.
        Sound s = Array.Find(sounds, sound => sound.name == name);

        // A sound already playing is not restarted, so calling Play every frame does not stack or
        // retrigger it.
        if (!s.source.isPlaying)
        {
            s.source.Play();
        }
    }

    /* (Stop*) Method for stopping some sound S if it is being played */
    public void Stop(string name)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.source.Stop();
    }

    /* (Get) Returns a Sound from its name */
    public Sound Get(string name)
    {
        return Array.Find(sounds, sound => sound.name == name);
    }
}
