/*
 * Checks checkpoints, achievements and stage switching by moving the player into triggers and
 * stepping frames. Pressing R returns the player through a fade: the player stays in place for the
 * first frames and lands on the active checkpoint later. A press during a running return, or after
 * EndGame, does nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static W;

public class StageTests
{
    static CheckPointTrigger Active => CheckPointTrigger.s_activeCheckPoint;

    [Fact]
    public void CheckPoint_TouchActivatesItAndRReturnsThroughFadeOnceAtATimeNotAfterStageComplete()
    {
        Start();
        var start = Active;
        Put(38);
        Steps(2);
        Assert.Equal(38, Active.transform.position.x);
        Assert.Equal("_sfx", LastSfx);
        Assert.True(Active._particleSystem.emission.enabled);
        Assert.Equal(4, Active._particleSystem.particleCount);
        Assert.False(start._particleSystem.emission.enabled);
        Put(45);
        Tap(KeyCode.R);
        Steps(10);
        // Ten frames after R the player has not moved. By frame 25 they are back at the checkpoint
        // at 38.
        Assert.Equal(45, X, 1);
        Steps(15);
        Assert.Equal(38, X, 1);
        Put(46);
        Tap(KeyCode.R);
        // This press comes while the previous return is still under way, so it is ignored and the
        // player stays at 46.
        Steps(40);
        Assert.Equal(46, X, 1);
        Main.Instance.EndGame();
        Tap(KeyCode.R);
        Steps(60);
        Assert.Equal(46, X, 1);
    }

    [Fact]
    public void CheckPoint_StartIsSilentFirstAndRespawnStopsTheActiveOne()
    {
        Start();
        var start = Active;
        Assert.Equal("_gameStartSfx", LastSfx);
        Put(38);
        Steps(2);
        var cp = Active;
        Pc.RespawnPlayer();
        // RespawnPlayer makes the respawn position equal the stored checkpoint position before any
        // frame runs.
        Assert.Equal(Pc._respawnPos, Pc._checkPointPos);
        Steps(2);
        Assert.False(cp._particleSystem.emission.enabled);
        // Respawn hands activation back to the start checkpoint, and activating it now plays the
        // sound it skipped at game start.
        Assert.Same(start, Active);
        Assert.Equal("_sfx", LastSfx);
    }

    [Fact]
    public void Achievement_TriggerUnlocksAndClearAllRemoves()
    {
        Start();
        Put(44);
        Steps(2);
        // Touching the trigger at x=44 stores 1 in PlayerPrefs under the achievement's key.
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement_FirstStage"));
        AchievementManager.Instance.ClearAllAchievements();
        Assert.False(PlayerPrefs.HasKey("Achievement_FirstStage"));
    }

    [Theory]
    [InlineData(1, -1)]
    [InlineData(0, 1)]
    public void Achievement_NotInPracticeRunsNorAtAnotherStage(int stage, int required)
    {
        Start(stage);
        Find<AchievementTrigger>()._requiredSwordLength = required;
        Put(44);
        Steps(2);
        Assert.False(PlayerPrefs.HasKey("Achievement_FirstStage"));
    }

    [Fact]
    public void Stages_SetActivatesUpToItMovesDragonRoomAndClamps()
    {
        Start();
        var sm = StageManager.Instance;
        // SetStage(1) activates stages 0 and 1 only. The dragon room sits at 30, 60 and 90 for
        // stages 0, 1 and 2, a 30-unit step per stage.
        sm.SetStage(1);
        Assert.Equal(new[] { true, true, false }, sm._stages.Select(s => s.activeSelf));
        Assert.Equal(60, sm._dragonRoom.transform.position.x);
        sm.TransitionToNextStage();
        sm.TransitionToNextStage();
        Assert.True(sm.isLastStage && sm._stages.All(s => s.activeSelf));
        Assert.Equal(90, sm._dragonRoom.transform.position.x);
        // A negative stage is clamped to 0, which also puts the dragon room back at 30.
        sm.SetStage(-3);
        Assert.Equal(0, sm._activeStage);
        Assert.Equal(30, sm._dragonRoom.transform.position.x);
    }
}
