/*
 * Plays the game's sound effects through assigned AudioSources, but only while sound is enabled.
 * The enabled flag is loaded from PlayerPrefs in Awake and saved immediately on every change, so
 * it persists across sessions.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {

    public AudioSource clickSound;
    public AudioSource clickSoundUp;
    public AudioSource clickSoundDown;
    public AudioSource moveSound;
    public AudioSource hitSound;
    public AudioSource targetSound;
    public AudioSource hintSound;
    public AudioSource boardExitSound;
    public AudioSource levelCompletedEventSound;

    /// <summary>
    /// True by default; LoadPrefs overrides it in Awake.
    /// </summary>
    private bool soundEnabled = true;
    private const string soundEnabledKey = "SoundEnabled";

    void Awake() {
        LoadPrefs ();
    }

    public void ToggleSound() {
        SetSoundEnabled (!soundEnabled);
    }

    public bool IsSoundEnabled() {
        return soundEnabled;
    }

    public void SetSoundEnabled(bool enabled) {
        soundEnabled = enabled;
        SavePrefs ();
    }

    private void SavePrefs() {
        PlayerPrefs.SetInt (soundEnabledKey, soundEnabled ? 1 : 0);
        PlayerPrefs.Save ();
    }

    private void LoadPrefs() {
        // A missing key reads as 1, so sound starts enabled on a fresh install; any stored value
        // other than 1 counts as off.
        soundEnabled = PlayerPrefs.GetInt (soundEnabledKey, 1) == 1 ? true : false;
    }

    public void PlayClickSound() {
        PlaySound (clickSound);
    }

    public void PlayClickSoundUp() {
        PlaySound (clickSoundUp);
    }

    public void PlayClickSoundDown() {
        PlaySound (clickSoundDown);
    }

    public void PlayMoveSound() {
        PlaySound (moveSound);
    }

    public void PlayHitSound() {
        PlaySound (hitSound);
    }

    public void PlayTargetSound() {
        PlaySound (targetSound);
    }

    public void PlayHintSound() {
        PlaySound (hintSound);
    }

    public void PlayBoardExitSound() {
        PlaySound (boardExitSound);
    }

    public void PlayLevelCompletedEventSound() {
        PlaySound (levelCompletedEventSound);
    }

    private void PlaySound(AudioSource sound) {
        // Disabled sound skips Play entirely; sources that are already playing are not stopped.
        if (soundEnabled) {
            sound.Play ();
        }
    }
}
