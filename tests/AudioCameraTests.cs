/*
 * Drives the audio manager and camera controller through the W helpers and checks what they hold
 * afterward: which clip is loaded, whether it plays, its volume, and the shake and follow state.
 */
using UnityEngine;
using Xunit;
using static W;

public class AudioCameraTests
{
    [Fact]
    public void Audio_AmbientWinCrossfadeUiSoundsAndMute()
    {
        Start();
        var am = Am;
        Assert.Equal("_ambientSound", am._ambientBgmSource.clip.name);
        Assert.True(am._ambientBgmSource.isPlaying);
        Steps(70);
        am.PlayWin();
        Steps(70);
        Assert.Equal("_winSfx", LastSfx);
        Assert.Equal("_winMusic", am._bgmSource.clip.name);
        Assert.Equal(0.065f, am._bgmSource.volume, 4);
        Assert.False(am._crossfadeBGM.isPlaying);
        am.PlayLose();
        Steps(10);
        am.PlayTitle();
        Steps(70);
        Assert.Equal("_titleMusic", am._bgmSource.clip.name);
        Assert.True(am._bgmSource.isPlaying);
        am.PlayUIClick();
        Assert.Equal("_uiClickSfx", LastSfx);
        // While muted, a UI sound adds no one-shot and the music stops; toggling again lets sounds
        // through.
        am.ToggleMute();
        int n = am._sfxSource.oneShots.Count;
        am.PlayUITransition();
        Assert.Equal(n, am._sfxSource.oneShots.Count);
        Assert.False(am._bgmSource.isPlaying);
        am.ToggleMute();
        am.PlayUITransition();
        Assert.Equal("_uiTransition", LastSfx);
    }

    [Fact]
    public void AudioSettings_RestoredAtLoadAndSaveAppliesMusicVolume()
    {
        Load();
        PlayerPrefs.SetFloat(Am.SFX_KEY, 0.5f);
        Steps(1);
        Assert.Equal((0.5f, 1f), (Am._globalSfxVolume, Am._globalMusicVolume));
        Assert.Equal(0.05f, Am._ambientBgmSource.volume, 4);
        Am._globalMusicVolume = 0.5f;
        Am.SaveAudioSettings();
        // 0.0325 is the 0.065 win-music level of the first test scaled by the saved music volume
        // of 0.5.
        Assert.Equal(0.0325f, Am._bgmSource.volume, 4);
    }

    [Fact]
    public void Music_SameTrackIsNotRefadedAndRestartResumesPausedMusic()
    {
        Start();
        Steps(70);
        var am = Am;
        // Asking for the track that is already playing must not start a crossfade.
        am.CrossFadeMusic(am._gameMusic);
        Steps(1);
        Assert.False(am._crossfadeBGM.isPlaying);
        am.Play(am._bgmSource, null);
        Assert.False(am._bgmSource.isPlaying);
        am.PlayRestart();
        Assert.True(am._bgmSource.isPlaying);
        Assert.Equal("_restartSfx", LastSfx);
    }

    [Fact]
    public void Camera_ShakesSnapsAndKeepsSavedSettingsOverReload()
    {
        Start();
        var cc = CameraController.Instance;
        cc.Shake(0.5f, 1);
        Steps(1);
        Assert.NotEqual(Vector3.zero, cc._cam.localPosition);
        Steps(40);
        Assert.Equal(Vector3.zero, cc._cam.localPosition);
        Put(50);
        Assert.InRange(cc.transform.position.x, 50, 52);
        cc.SetIsDynamic(false);
        cc.SetCanShake(false);
        // Alpha0 reloads, so Instance is fetched again and the new controller must still have both
        // flags off.
        Tap(KeyCode.Alpha0);
        Steps(1);
        cc = CameraController.Instance;
        Assert.False(cc._isDynamic || cc._canCameraShake);
        Steps(30, KeyCode.D);
        Assert.Equal(X, cc.transform.position.x, 3);
    }

    [Fact]
    public void Shake_NeverShortenedOrWeakenedUnlessForcedAndOffWhenDisabled()
    {
        Start();
        var cc = CameraController.Instance;
        cc.Shake(1, 0.5f);
        cc.Shake(0.2f, 0.3f);
        Assert.Equal((1f, 0.5f), (cc._shakeDuration, cc._shakeIntensity));
        // A forced shake replaces the intensity even when weaker, but its zero duration is not
        // taken, as the last assert still sees 1.
        cc.Shake(0, 0.3f, true);
        Assert.Equal(0.3f, cc._shakeIntensity);
        cc.SetCanShake(false);
        cc.Shake(5, 2);
        Assert.Equal((1f, 0.3f), (cc._shakeDuration, cc._shakeIntensity));
    }
}
