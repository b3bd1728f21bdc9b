/*
 * Plays game audio through one persistent instance. Effects go through a shared one-shot source,
 * ambience through a looping source, and music crossfades between two sources that swap roles
 * after each fade. Cues such as title, start, win and lose pair a one-shot with a crossfade.
 * Volumes are loaded from PlayerPrefs in Start and multiplied into every effect volume; music
 * volume is also scaled by GLOBAL_MUSIC_VOL_SCALER.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    #region Data and Properties
    public static AudioManager Instance { get; protected set; }

    public float _globalSfxVolume = 1;
    public float _globalMusicVolume = 1;
    public float _clickVolume = 0.2f;
    /// <summary>
    /// A crossfade ends at volume × _globalMusicVolume × this scaler, so with all defaults the new
    /// track settles at 0.065.
    /// </summary>
    public static float GLOBAL_MUSIC_VOL_SCALER = 0.065f;

    public AudioSource _bgmSource, _ambientBgmSource, _crossfadeBGM, _sfxSource;
    public AudioClip _titleSfx, _gameStartSfx, _loseSfx, _winSfx, _restartSfx;
    public AudioClip _titleMusic, _gameMusic, _ambientSound, _winMusic, _loseMusic;
    public AudioClip[] _uiClickSfx, _uiTransition;
    public bool _mute;

    public string SFX_KEY = "SfxVol";
    public string MUSIC_KEY = "MusicVol";
    #endregion

    #region Startup
    protected void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // The object is detached first because DontDestroyOnLoad only applies to root GameObjects.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
    }

    protected void Start()
    {
        RestoreAudioSettings();
    }
    #endregion

    #region Audio Functions
    public void ToggleMute()
    {
        // Disabling the sources stops what is playing; PlayOneShot and PlayAmbient also return
        // early while muted, but CrossFadeMusic does not check the flag.
        _mute = !_mute;
        _bgmSource.enabled = !_mute;
        _ambientBgmSource.enabled = !_mute;
        _crossfadeBGM.enabled = !_mute;
        _sfxSource.enabled = !_mute;
    }

    public void PlayOneShot(AudioClip clip, float volume = 1)
    {
        if (_mute || clip == null)
            return;
        _sfxSource.PlayOneShot(clip, volume * _globalSfxVolume);
    }

    public void PlayAmbient(AudioClip clip, float volume = 0.1f)
    {
        if (_mute)
            return;
        // A null clip falls back to _ambientSound, and if that is also unset nothing plays.
        if (clip == null)
        {
            clip = _ambientSound;
            if (clip == null)
                return;
        }

        Play(_ambientBgmSource, clip, volume * _globalSfxVolume);
    }

    public void PlayOneShot(AudioClip[] clips, float volume = 1)
    {
        if (clips == null || clips.Length == 0)
            return;

        // The integer overload of Random.Range excludes its upper bound, so any index from 0 to
        // Length-1 can be picked.
        PlayOneShot(clips[Random.Range(0, clips.Length)], volume);
    }

    public void PlayTitle(float volume = 1)
    {
        PlayOneShot(_titleSfx, volume);
        _ambientBgmSource.Stop();
        CrossFadeMusic(_titleMusic, 1, 1);
    }

    public void PlayGameStart(float volume = 1)
    {
        PlayOneShot(_gameStartSfx, volume);
        PlayAmbient(_ambientSound);
        CrossFadeMusic(_gameMusic, 1, 1);
    }

    public void PlayWin(float volume = 1)
    {
        PlayOneShot(_winSfx, volume);
        CrossFadeMusic(_winMusic, 1, 1);
    }

    public void PlayLose(float volume = 1)
    {
        PlayOneShot(_loseSfx, volume);
        CrossFadeMusic(_loseMusic, 1, 1);
    }

    public void PlayRestart(float volume = 0.5f)
    {
        _sfxSource.Stop();
        PlayOneShot(_restartSfx, volume);
        // Resumes the current music track, undoing the pause that Play applies when it is given a
        // null clip.
        _bgmSource.UnPause();
    }

    public void PlayUIClick()
    {
        PlayOneShot(_uiClickSfx, _clickVolume);
    }

    public void PlayUITransition(float volume = 0.5f)
    {
        PlayOneShot(_uiTransition, volume);
    }

    public void CrossFadeMusic(AudioClip music, float volume = 1, float time = 1)
    {
        // Asking for the track that is already playing does nothing. A second fade started during
        // a fade replaces it: the incoming track of the first is dropped.
        if (_bgmSource.clip == music)
            return;

        StopAllCoroutines();
        StartCoroutine(HandleCrossFadeMusic(music, volume, time));
    }

    protected IEnumerator HandleCrossFadeMusic(AudioClip music, float volume, float time)
    {
        // The new track starts silent on _crossfadeBGM, and each frame moves both volumes by t =
        // timer/time. For example, with time 1 and 0.5 seconds elapsed, the old track is at half
        // its start volume and the new one at half its target. If time is 0, the loop is skipped
        // and the new track stays at volume 0.
        float timer = 0;
        Play(_crossfadeBGM, music, 0);
        float startVol = _bgmSource.volume;

        while (timer < time)
        {
            timer += Time.deltaTime;
            float t = Mathf.Clamp01(timer / time);
            _bgmSource.volume = Mathf.Lerp(startVol, 0, t);
            _crossfadeBGM.volume = Mathf.Lerp(0, volume * _globalMusicVolume * GLOBAL_MUSIC_VOL_SCALER, t);
            yield return new WaitForEndOfFrame();
        }

        // Swapping the references makes _bgmSource the track now playing, so the next
        // CrossFadeMusic compares against it and fades it out.
        _bgmSource.Stop();
        AudioSource swap = _crossfadeBGM;
        _crossfadeBGM = _bgmSource;
        _bgmSource = swap;
    }

    public void Play(AudioSource targetSource, AudioClip clip = null, float volume = 1)
    {
        // A null clip pauses the source instead of starting it, so a null music or ambient request
        // silences that source.
        if (clip == null)
        {
            targetSource.Pause();
            return;
        }
        
        targetSource.volume = volume;
        targetSource.clip = clip;
        targetSource.Play();
    }

    public void RestoreAudioSettings()
    {
        // A missing key defaults to full volume 1.
        _globalSfxVolume = PlayerPrefs.GetFloat(SFX_KEY, 1);
        _globalMusicVolume = PlayerPrefs.GetFloat(MUSIC_KEY, 1);
    }

    public void SaveAudioSettings()
    {
        // Music volume is applied to the current track immediately. Effect volume needs no step
        // here because it is multiplied in on every one-shot.
        _bgmSource.volume = _globalMusicVolume * GLOBAL_MUSIC_VOL_SCALER;
        PlayerPrefs.SetFloat(SFX_KEY, _globalSfxVolume);
        PlayerPrefs.SetFloat(MUSIC_KEY, _globalMusicVolume);
    }
    #endregion
}
