/*
 * Tests the sprite animator, tutorial hints and text doobers. Anim builds throwaway animation data
 * from blank sprites, so the frame on screen is found by comparing the renderer's sprite by
 * reference. Timing is checked by counting Steps until a given sprite appears.
 */
using UnityEngine;
using Xunit;
using static W;

public class UiTests
{
    /// <summary>
    /// Each frame is a separate empty Sprite object, so Assert.Same tells frames apart. The empty
    /// _frameData means no per-frame time overrides.
    /// </summary>
    static SpriteAnimData Anim(int frames, bool loops = false)
    {
        var a = ScriptableObject.CreateInstance<SpriteAnimData>();
        a._frames = new Sprite[frames];
        for (int i = 0; i < frames; i++) a._frames[i] = new Sprite();
        a._frameData = new SpriteFrameData[0];
        a._loops = loops;
        return a;
    }

    [Fact]
    public void Animator_PicksIdleMoveAndFallFromMovement()
    {
        Start();
        var a = P._animator;
        Steps(2);
        Assert.True(Shows(a, a._idleAnim));
        Steps(10, KeyCode.D);
        Assert.True(Shows(a, a._moveAnim));
        // Lifting the player to y=6 leaves them airborne, so movement handling switches to the
        // fall animation.
        Put(5, 6);
        Steps(3);
        Assert.True(Shows(a, a._fallAnim));
    }

    [Fact]
    public void Animator_PlaysByNameOrIdAndFrameOverrideHoldsItsFrame()
    {
        Start();
        var a = P._animator;
        // Turning off movement handling stops it from replacing the animations played explicitly
        // below.
        a._handleMovement = false;
        a.Play("Move");
        Assert.Same(a._moveAnim._frames[0], a._renderer.sprite);
        a.Play(Animator.StringToHash("Fall"));
        Assert.Same(a._fallAnim._frames[0], a._renderer.sprite);
        var slow = Anim(2, true);
        // Frame 0 is held for 0.5 s: it is still shown after 25 steps and has moved to frame 1 by
        // step 35.
        slow._frameData = new[] { new SpriteFrameData { _frameIndex = 0, _timeOverride = 0.5f } };
        a.Play(slow);
        Steps(25);
        Assert.Same(slow._frames[0], a._renderer.sprite);
        Steps(10);
        Assert.Same(slow._frames[1], a._renderer.sprite);
    }

    [Fact]
    public void Animator_BlockingAnimationHandsOffToItsWholeExitAnimation()
    {
        Start();
        var a = P._animator;
        var exit = Anim(2);
        var block = Anim(1);
        // Both animations block, so the exit animation cannot be cut short either. After block's
        // single frame, exit plays its first frame and then its second.
        block._blocks = exit._blocks = true;
        block._exitData = exit;
        a.Play(block);
        Steps(5);
        Assert.Same(block._frames[0], a._renderer.sprite);
        Steps(14);
        Assert.Same(exit._frames[0], a._renderer.sprite);
        Steps(10);
        Assert.Same(exit._frames[1], a._renderer.sprite);
    }

    [Fact]
    public void Tutorial_ShownOnEntryCompletedOnLeavingAndNeverShownAgain()
    {
        Start();
        var t = Find<TutorialTrigger>();
        var hint = t._text._canvasGroup;
        Put(5);
        // Seventy frames are enough for the hint's fade to finish, so alpha is exactly 1 or 0.
        Steps(70);
        Assert.Equal(1, hint.alpha);
        Put(10);
        Steps(70);
        Assert.Equal(0, hint.alpha);
        Assert.False(t._text.gameObject.activeSelf);
        // Coming back after completing the hint does not show it again.
        Put(5);
        Steps(70);
        Assert.Equal(0, hint.alpha);
    }

    [Fact]
    public void Tutorial_CompleteBeforeShownIsIgnoredAndGameStartShowsAfterDelay()
    {
        // Uses Load without Start's extra frame, so the trigger's fields are set before another
        // frame runs.
        Load();
        var t = Find<TutorialTrigger>();
        t._showOnGameState = true;
        t._showDelay = 1;
        // Completing a hint that has not been shown yet is ignored, and the hint still appears
        // once the delay has passed.
        t.Complete();
        Steps(50);
        Assert.Equal(0, t._text._canvasGroup.alpha);
        Steps(80);
        Assert.Equal(1, t._text._canvasGroup.alpha);
        // Completing through the TutorialCompleteTrigger's target hides the hint that is now
        // shown.
        Find<TutorialCompleteTrigger>()._target.Complete();
        Steps(70);
        Assert.Equal(0, t._text._canvasGroup.alpha);
    }

    [Fact]
    public void Doober_RisesWithTextThenHides()
    {
        Start();
        Put(14);
        Steps(25);
        var d = Find<TextDoober>();
        // The coin at x=14 shows +$10 in yellow.
        Assert.Equal(("+$10", Color.yellow), (d._text.text, d._text.color));
        float y = d.transform.position.y;
        Steps(5);
        Assert.True(d.transform.position.y > y);
        Steps(30);
        // About 60 frames after spawning, the doober is neither alive nor active.
        Assert.False(d._isAlive || d.gameObject.activeSelf);
    }
}
