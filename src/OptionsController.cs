/*
 * Ties the options UI to AudioManager: Start copies the current channel volumes into the sliders,
 * and slider callbacks push new values back and store them in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class OptionsController : MonoBehaviour
{
    public Slider[] volumeSliders;
    public AudioManager audioManager;
    
    public TMP_InputField moodleUsernameInput;

    private void Start()
    {
        // Slider 0 is music and slider 1 is sound effects; with fewer than two sliders nothing is
        // loaded.
        if (volumeSliders.Length >= 2)
        {
            if (volumeSliders[0] != null) volumeSliders[0].value = audioManager.GetVolume(AudioManager.AudioChannel.Music);
            if (volumeSliders[1] != null) volumeSliders[1].value = audioManager.GetVolume(AudioManager.AudioChannel.SoundEffects);
        }
    }

    /// <summary>
    /// source picks both the slider and the channel by the same index; any value other than 0 or 1
    /// does nothing.
    /// </summary>
    public void SetAudioVolume(int source)
    {
        if (source == 0)
        {
            audioManager.SetVolume(volumeSliders[source].value, AudioManager.AudioChannel.Music);
            PlayerPrefs.SetFloat("MusicVolume", volumeSliders[source].value);
        }
        else if (source == 1)
        {
            audioManager.SetVolume(volumeSliders[source].value, AudioManager.AudioChannel.SoundEffects);
            PlayerPrefs.SetFloat("SoundEffectsVolume", volumeSliders[source].value);
        }
    }
    
    public void UpdateMoodleUsername()
    {
        string username = moodleUsernameInput.text;
        // An empty field sends nothing.
        if (username.Length > 0)
        {
            PlayfabCloudScriptAPI.UpdatePlayerMoodleData(username);
        }
        

    }

    
}
