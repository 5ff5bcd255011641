/*
 * Keeps a music volume and a sound-effects volume, loads both from PlayerPrefs on Awake and saves
 * both whenever either changes. Callers pick a level through the AudioChannel enum. Music loops on
 * its own source, while PlaySound plays one-shot clips at the effects volume.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
    public enum AudioChannel
    {
        Music,
        SoundEffects
    }

    public AudioSource musicSource;
    public AudioSource lapSoundsSource;
    public AudioSource engineSource;

    public Transform audioListenerT;

    public Transform playerT;

    /// <summary>
    /// These defaults are used only when PlayerPrefs has no saved value for the key; otherwise
    /// Awake replaces them.
    /// </summary>
    float musicVolume = 0.2f;
    float soundEffectsVolume = 1;

    #region MonoBehaviours
    void Awake () {
        musicVolume = PlayerPrefs.GetFloat("MusicVolume", musicVolume);
        soundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", soundEffectsVolume);
    }
    #endregion

    #region Code
    /// <summary>
    /// Only the chosen channel's field changes, but all sources are then set again from both
    /// fields. The value is stored as given, with no clamping.
    /// </summary>
    public void SetVolume(float volume, AudioChannel channel) {
        switch (channel)
        {
            case AudioChannel.Music:
                musicVolume = volume;
                break;
            case AudioChannel.SoundEffects:
                soundEffectsVolume = volume;
                break;
        }

        //set the new audio volume according to the slider
        musicSource.volume = musicVolume;
        lapSoundsSource.volume = soundEffectsVolume;

        // The engine source may be left unassigned. When present it plays at half the effects
        // volume, so 1 gives 0.5.
        if (engineSource)
        {
            engineSource.volume = soundEffectsVolume / 2f;
        }

        //set the volume config
        PlayerPrefs.SetFloat("MusicVolume", musicVolume);
        // The keys match the ones Awake reads, so the levels set here are the ones loaded next
        // time.
        PlayerPrefs.SetFloat("SoundEffectsVolume", soundEffectsVolume);
    }

    public float GetVolume(AudioChannel channel)
    {
        switch (channel)
        {
            case AudioChannel.Music:
                return musicVolume;

            case AudioChannel.SoundEffects:
                return soundEffectsVolume;
        }

        // Reached only for an enum value outside the two defined channels, such as an int cast to
        // AudioChannel.
        return 0;
    }

    public void PlayMusic()
    {
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.loop = false;
        musicSource.Stop();
    }

    public void PlaySound(AudioClip clip, Vector3 position)
    {
        // A null or destroyed clip is ignored without error.
        if (!clip)
        {
            return;
        }

        // The volume is fixed when the clip starts, so a later SetVolume does not change a clip
        // already playing.
        AudioSource.PlayClipAtPoint(clip, position, soundEffectsVolume);
    }
    #endregion
}
