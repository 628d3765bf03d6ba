/*
 * Drives an AudioMixer's master, music and SFX volumes from an AudioSetting, plays looping
 * background music, and plays one-shot effects from a pool of AudioSources. Start reads the
 * setting as JSON from OfflineData, or uses defaults, then applies the volumes. The setting is
 * written back when the app pauses, and master volume is rechecked on resume. Volume values run
 * from 0 to 1 and processMixerValue maps them onto mixer levels.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundSystem : SingletonPersistent<SoundSystem>
{
    public AudioMixer Mixer;
    public AudioSource MusicPlayer;
    public GameObject SFXPlayerPref;

    List<AudioSource> sfxPool;
    const string MASTER_VOLUME = "MasterVolume";
    const string MUSIC_VOLUME = "MusicVolume";
    const string SFX_VOLUME = "SFXVolume";
    AudioSetting setting;
    /// <summary>
    /// The lowest mixer level; processMixerValue maps 0 to this and 1 to 0.
    /// </summary>
    const float MIN_MIXER_VALUE = -80;

    private void Start()
    {
        if (OfflineData.ContainsKey(SaveString.AUDIO_SETTING))
        {
            setting = JsonUtility.FromJson<AudioSetting>(OfflineData.GetString(SaveString.AUDIO_SETTING));
        }
        else
        {
            setting = new AudioSetting();
        }
        CheckMasterVolume();
        OnEnableMusic(setting.musicEnabled);
        OnEnableSFX(setting.sfxEnabled);
    }

    /// <summary>
    /// Master is set to 0, which maps to -80, while other audio is playing, and to 1, which maps to
    /// 0, otherwise.
    /// </summary>
    void CheckMasterVolume()
    {
        OnMasterVolumeChange(CyreVex.SDK.CyreVexSDK.IsOtherAudioSourcesPlaying() ? 0 : 1);
    }

    public void PlayBGM(AudioClip bgm = null)
    {
        if (bgm != null)
            MusicPlayer.clip = bgm;
        MusicPlayer.loop = true;
        MusicPlayer.Play();
    }

    public void TriggerSFX(AudioClip sfxClip)
    {
        var sfx = GetSFXAudioSource();
        sfx.clip = sfxClip;
        sfx.loop = false;
        sfx.Play();
    }

    /// <summary>
    /// Disabling sends 0 to the mixer but keeps musicVolume, so re-enabling restores the previous
    /// level.
    /// </summary>
    public void OnEnableMusic(bool enable)
    {
        setting.musicEnabled = enable;
        Mixer.SetFloat(MUSIC_VOLUME, processMixerValue(setting.musicEnabled ? setting.musicVolume : 0));
    }
    /// <summary>
    /// The setting is saved only on pause, so changes made after the last pause are kept only if
    /// another pause follows.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OfflineData.SetString(SaveString.AUDIO_SETTING, JsonUtility.ToJson(setting));
        }
        else
        {
            CheckMasterVolume();
        }
    }
    /// <summary>
    /// Like music, the stored sfxVolume survives disabling.
    /// </summary>
    public void OnEnableSFX(bool enable)
    {
        setting.sfxEnabled = enable;
        Mixer.SetFloat(SFX_VOLUME, processMixerValue(enable ? setting.sfxVolume : 0));
    }

    public void OnMasterVolumeChange(float value)
    {
        Mixer.SetFloat(MASTER_VOLUME, processMixerValue(value));
    }

    /// <summary>
    /// The stored value changes even while music is disabled; it is applied when music is
    /// re-enabled.
    /// </summary>
    public void OnMusicVolumeChange(float value)
    {
        setting.musicVolume = value;
        Mixer.SetFloat(MUSIC_VOLUME, processMixerValue(setting.musicEnabled ? setting.musicVolume : 0));
    }

    public void OnSFXVolumeChange(float value)
    {
        setting.sfxVolume = value;
        Mixer.SetFloat(SFX_VOLUME, processMixerValue(setting.sfxEnabled ? setting.sfxVolume : 0));
    }

    /// <summary>
    /// Returns the first source that isn't playing. If all are busy, it instantiates SFXPlayerPref
    /// as a child and adds it to the pool; the pool only grows.
    /// </summary>
    AudioSource GetSFXAudioSource()
    {
        if (sfxPool == null) sfxPool = new List<AudioSource>();
        AudioSource audioSource;
        for (int i = 0; i < sfxPool.Count; i++)
        {
            if (!sfxPool[i].isPlaying)
            {
                return sfxPool[i];
            }
        }
        audioSource = Instantiate(SFXPlayerPref).GetComponent<AudioSource>();
        audioSource.transform.SetParent(transform);
        sfxPool.Add(audioSource);
        return audioSource;
    }
    /// <summary>
    /// Linear in the mixer's value. 0.5 gives -80 + 0.5 * 80 = -40, 1 gives 0, and 0 gives -80.
    /// </summary>
    float processMixerValue(float value)
    {
        return MIN_MIXER_VALUE + value * Mathf.Abs(MIN_MIXER_VALUE);
    }
}
/// <summary>
/// Saved with JsonUtility, which stores these public fields. The defaults are full volume with both
/// channels on.
/// </summary>
[Serializable]
class AudioSetting
{
    public float sfxVolume = 1;
    public float musicVolume = 1;
    public bool musicEnabled = true;
    public bool sfxEnabled = true;
}
