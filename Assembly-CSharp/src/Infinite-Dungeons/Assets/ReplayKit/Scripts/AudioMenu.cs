/*
 * At start, copies the mixer's exposed volumes into the sliders and mute toggle, then writes each
 * UI change back to the mixer.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioMenu : MonoBehaviour
{
    public Toggle muteToggle;
    public AudioMixer audioMixer;
    public Slider musicSlider;
    public Slider effectSlider;

    private void Start()
    {
        audioMixer.GetFloat("effectVolume", out float effectVol);
        audioMixer.GetFloat("musicVolume", out float musicVol);
        audioMixer.GetFloat("masterVolume", out float masterVol);

        musicSlider.value = musicVol;
        effectSlider.value = effectVol;
        // Mute is stored as masterVolume at -80; at that value the toggle keeps its inspector
        // state.
        if (masterVol != -80f)
        {
            muteToggle.isOn = false;
        }
    }


    public void SetMusicVolume(float volume)
    {
        audioMixer.SetFloat("musicVolume", volume);
    }

    public void SetEffectVolume(float volume)
    {
        audioMixer.SetFloat("effectVolume", volume);
    }

    public void SetMute(bool isMute)
    {
        if (isMute)
        {
            audioMixer.SetFloat("masterVolume", -80f);
        }
        else
        {
            // ClearFloat returns masterVolume to the mixer's snapshot value instead of setting a
            // fixed level.
            audioMixer.ClearFloat("masterVolume");
        }
    }
}
