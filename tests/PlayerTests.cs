/*
 * Covers the player side: stage start and reset, walking and camera follow, the sword motor and
 * its growth forms, pause, editor-only debug keys, mobile buttons, saved key bindings, and the hp,
 * money and potion rules with the events they report. One test runs the built program as a
 * separate process fed a script on standard input.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static W;

public class PlayerTests
{
    [Fact]
    public void StartGame_PracticeStageGrowsSwordRespawnsAtStartAndStartsGameMusic()
    {
        Load(2);
        var started = Log(EventManager.onGameStarted);
        P.transform.position = new Vector3(20, 5);
        Steps(70);
        Assert.Single(started);
        Assert.Equal(2, StageManager.Instance._activeStage);
        Assert.Equal(2, P._baseAtk);
        // Placed at (20, 5) before the start, it is back at x 0 once the game starts.
        Assert.Equal(0, X, 2);
        Assert.Equal("_gameMusic", Am._bgmSource.clip.name);
        Assert.True(Am._bgmSource.isPlaying);
    }

    [Fact]
    public void Walk_MovesPlayerAndCameraFollowsWithinBounds()
    {
        Start();
        Steps(60, KeyCode.D);
        var cam = CameraController.Instance.transform.position;
        Assert.True(X > 4);
        Assert.InRange(cam.x, X, X + 2);
        // The camera stays within 2 units ahead at height 1, and walking far left it stops at -1.
        Assert.Equal(1, cam.y, 3);
        Steps(180, KeyCode.A);
        Assert.True(X < -3);
        Assert.Equal(-1, CameraController.Instance.transform.position.x, 3);
    }

    [Fact]
    public void SwordKeys_DriveTheMotorEachWayReleaseStopsItAndGroundHitsScrape()
    {
        Start();
        var s = Pc._sword;
        foreach (var (key, dir) in new[] { (KeyCode.RightArrow, 1), (KeyCode.Mouse1, 1), (KeyCode.LeftArrow, -1), (KeyCode.Mouse0, -1) })
        {
            Tap(key);
            Assert.True(s._swordJoint.useMotor);
            // Right arrow and right mouse drive the motor at +_swordTorque, left arrow and left
            // mouse at -_swordTorque, and a step without the key turns it off.
            Assert.Equal(dir * Pc._swordTorque, s._swordJoint.motor.motorSpeed);
            Steps(1);
            Assert.False(s._swordJoint.useMotor);
        }
        // Holding right for 21 steps swings the blade into the ground, giving at least 10 scrape
        // particles and the hit sound.
        Steps(21, KeyCode.RightArrow);
        Assert.True(s._scrapParticles.particleCount >= 10);
        Assert.Equal("_hitSfx", LastSfx);
    }

    [Fact]
    public void FullReset_ReloadsAtStageZeroClearsProjectilesAndPlaysRestart()
    {
        Start(2);
        var main = Main.Instance;
        Enemy(true)._weapon.Use();
        var shot = Find<BaseProjectile>();
        // Even a shot kept across loads must be gone after the reset, as must the old Main.
        Object.DontDestroyOnLoad(shot);
        Tap(KeyCode.Alpha0);
        Assert.Equal("_restartSfx", LastSfx);
        Steps(1);
        Assert.True(main == null && shot == null);
        Assert.Equal(0, StageManager.Instance._activeStage);
        Assert.Equal(0, P._baseAtk);
    }

    [Fact]
    public void Escape_PausesFreezesAndIgnoresInputThenResumes()
    {
        Start();
        Tap(KeyCode.Escape);
        Assert.True(PauseButtonUI.Instance._isPaused);
        Assert.Equal(0, Time.timeScale);
        float x = X;
        // While paused, neither walking nor the Equals debug key has any effect.
        Steps(30, KeyCode.D, KeyCode.Equals);
        Assert.Equal(x, X);
        Assert.Equal(0, P._baseAtk);
        Tap(KeyCode.Escape);
        Steps(30, KeyCode.D);
        Assert.Equal(1, Time.timeScale);
        Assert.True(X > x + 1);
    }

    [Fact]
    public void DebugKeys_GrowShrinkChangeStageAndEndGame()
    {
        Start();
        var blade = Pc._sword._model;
        Tap(KeyCode.Equals);
        Assert.Equal(1, P._baseAtk);
        // Form 1 stretches the blade to 2.1 on y; shrinking to form 0 returns it to 1.
        Assert.Equal(2.1f, blade.localScale.y, 3);
        Tap(KeyCode.Minus);
        Assert.Equal(0, P._baseAtk);
        Assert.Equal(1, blade.localScale.y, 3);
        Tap(KeyCode.RightBracket);
        Assert.Equal(1, StageManager.Instance._activeStage);
        Tap(KeyCode.LeftBracket);
        Assert.Equal(0, StageManager.Instance._activeStage);
        Tap(KeyCode.Alpha9);
        Assert.True(StageManager.Instance._stageComplete);
        Assert.False(Pc._allowControl);
        Assert.Equal("_winSfx", LastSfx);
    }

    [Fact]
    public void DebugKeys_IgnoredOutsideEditor()
    {
        Start(editor: false);
        Steps(2, KeyCode.Equals, KeyCode.RightBracket, KeyCode.Alpha9);
        Assert.Equal(0, P._baseAtk);
        Assert.Equal(0, StageManager.Instance._activeStage);
        Assert.False(StageManager.Instance._stageComplete);
    }

    [Fact]
    public void KeyBindings_SavedFileRestoredAtStartThenDefaultsRestoredAndSaved()
    {
        // The built game, started as a user would in a folder holding a saved binding: L walks right.
        string dir = Directory.CreateTempSubdirectory().FullName, prefs = Path.Combine(dir, "PlayerPrefs.txt");
        File.WriteAllText(prefs, "MoveRight\ti\t108\n");
        var run = Process.Start(new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\"") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true });
        run.StandardInput.Write("60\n30 D\n30 L\ncall PlayerController UnlockAbility Fly\ncall PlayerController RestoreDefaultKeyMapping\n30 L\n30 D\n");
        run.StandardInput.Close();
        string output = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        var x = Regex.Matches(output, @"pos=\(([-\d.]+),").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
        // Six positions and one usage line are expected from this script; x[1] and x[4] check that
        // the unbound key barely moved it, x[2] and x[5] that the bound key moved it over one
        // unit.
        Assert.Equal(6, x.Length);
        Assert.Single(Regex.Matches(output, "usage:"));
        Assert.True(x[1] < 0.5f && x[2] > x[1] + 1);
        Assert.True(x[4] < x[3] + 0.5f && x[5] > x[4] + 1);
        // 108 and 100 are Unity's KeyCode values for L and D, so restoring the defaults rewrote
        // the saved binding to D.
        Assert.Contains("MoveRight\ti\t100", File.ReadAllLines(prefs));
    }

    [Fact]
    public void DeathByEnemy_RevivesAtStartWithFullHp()
    {
        Start();
        var deaths = Log(EventManager.onPlayerDeath);
        P._hp = 1;
        Put(30);
        Enemy()._weapon.DealDamage(P, P._collider);
        Steps(2);
        Assert.False(P._isAlive);
        Assert.Single(deaths);
        // Steps one at a time, at most 60, until revived, then expects full hp 10 at x 0.
        for (int i = 0; i < 60 && !P._isAlive; i++) Steps(1);
        Assert.Equal(10, P._hp);
        Assert.Equal(0, X, 2);
    }

    [Fact]
    public void Walk_OnlyOnTheGroundAndWhileControlIsAllowed()
    {
        Start();
        Pc._allowControl = false;
        Steps(30, KeyCode.D);
        Assert.Equal(0, X, 2);
        Pc._allowControl = true;
        Put(3, 6);
        Steps(20, KeyCode.D);
        // In the air at height 6, walk input leaves x at 3.
        Assert.Equal(3, X, 2);
    }

    [Fact]
    public void Mobile_OnScreenButtonsMoveAndTurnSwordAndKeyboardIsIgnored()
    {
        Start(mobile: true);
        var m = MobileControlsUI.Instance;
        var s = Pc._sword.transform;
        Steps(10, KeyCode.D, KeyCode.RightArrow);
        Assert.Equal(0, X, 2);
        // Keyboard input is ignored on mobile, so the sword still points up; the on-screen buttons
        // then move right and tilt it left.
        Assert.Equal(1, s.up.y, 3);
        m._moveRight.OnPointerDown(null);
        m._swordLeft.OnPointerDown(null);
        Steps(10);
        Assert.True(X > 0.2f);
        Assert.True(s.up.x < -0.5f);
    }

    [Fact]
    public void Sword_GrowStopsAtLastFormAndShrinkAtZero()
    {
        Start();
        var s = Pc._sword;
        var body = s._swordJoint.attachedRigidbody;
        for (int i = 0; i < 5; i++) s.Grow();
        Assert.True(s.isLastForm);
        // Five grows stop at form 3: _baseAtk 3, mass 1.75, blade y 4.6 and the sprite at index 3.
        Assert.Equal((3, 1.75f), (P._baseAtk, body.mass));
        Assert.Equal(4.6f, s._model.localScale.y, 3);
        Assert.Same(s._swordSprites[3], s._swordSpriteRenderer.sprite);
        body.mass = 1.1f;
        for (int i = 0; i < 5; i++) s.Shrink();
        // Mass is set from the form rather than adjusted, so the manual 1.1 still returns to 1 at
        // form 0.
        Assert.Equal((0, 1f), (P._baseAtk, body.mass));
    }

    [Fact]
    public void AddMoney_ClampsAtZeroButReportsTheRequestedChange()
    {
        Start();
        var changes = Log(EventManager.onPlayerMoneyChanged);
        Pc._money = 30;
        Pc.AddMoney(-50);
        Assert.Equal(0, Pc._money);
        // 30 minus 50 clamps to 0, yet the event carries the requested -50.
        Assert.Equal(new[] { -50 }, changes);
    }

    [Fact]
    public void Potions_MaxRaiseRefillsAndCountIsCapped()
    {
        Start();
        Pc.AddMaxPotions(3);
        Assert.Equal((3, 3), (Pc._maxPotions, Pc._potionsCount));
        Pc.AddPotions(-2);
        Pc.AddPotions(5);
        // Raising the max to 3 also refills; 1 plus 5 is capped back at 3.
        Assert.Equal(3, Pc._potionsCount);
    }

    [Fact]
    public void PlayerDamage_DiesOnceTakesNoMoreAndHealNeverRevives()
    {
        Start();
        var deaths = Log(EventManager.onPlayerDeath);
        P._hp = 8;
        P.Heal(5);
        // Healing 8 by 5 stops at the 10 maximum.
        Assert.Equal(10, P._hp);
        var hp = Log(EventManager.onPlayerHpChanged);
        P.TakeDamage(20);
        P.TakeDamage(1);
        // The event reports the full -20 against 10 hp; the hit after death reports nothing, and
        // healing leaves hp at 0.
        Assert.Equal(new[] { -20 }, hp);
        P.Heal(5);
        Assert.Equal(0, P._hp);
        Assert.False(P._isAlive);
        Assert.Single(deaths);
    }
}
