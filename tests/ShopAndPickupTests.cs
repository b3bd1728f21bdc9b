/*
 * Drives the game scene through the shared W helpers to check pickups and the shop. Each test
 * starts a fresh scene, moves the player with Put or held keys, advances frames with Steps, and
 * then reads player, controller and shop fields. Rewards land only after the pickup's animation
 * ends, so every assertion comes after a Steps call long enough for that.
 */
using UnityEngine;
using Xunit;
using static W;

public class ShopAndPickupTests
{
    [Fact]
    public void Pickups_WalkingThroughRewardsMoneyStatsRecoveryAndAbility()
    {
        Start();
        // Lowering HP and MP first makes the recovery visible, because recovery is capped at the
        // maxima, as the Recovery test shows.
        P._hp = 5;
        P._mp = 2;
        Put(12);
        Steps(200, KeyCode.D);
        // Money goes from 100 to 110, the same +10 that the single coin gives in the next test.
        Assert.Equal(110, Pc._money);
        Assert.Equal((11, 8), (P._maxHP, P._hp));
        Assert.Equal((6f, 5f), (P._maxMp, P._mp));
        Assert.Equal((1, 1, 1), (P._baseAtk, Pc._maxPotions, Pc._potionsCount));
        Assert.Equal(2, P._maxNumJumps);
        Assert.Contains(AbilityId.DoubleJump, Pc._unlockedAbilities);
        Assert.Null(Find<BaseCollectable>());
    }

    [Fact]
    public void Collectable_RewardsOnceAndOnlyAfterItsRiseAndShrink()
    {
        Start();
        var money = Find<MoneyItem>();
        Put(14);
        Steps(10);
        money.Collect();
        // Collect only starts the rise-and-shrink. The +10 is held back until it ends, so money is
        // still 100 while the scale is already below 1.
        Assert.Equal(100, Pc._money);
        Assert.True(money.transform.localScale.x < 1);
        Steps(20);
        Assert.Equal(110, Pc._money);
        // Unity's overloaded == is true for a destroyed object, so this checks that the coin
        // destroyed itself after paying out once.
        Assert.True(money == null);
        Assert.Equal(10, ParticleManager.Instance._healParticles.particleCount);
    }

    [Fact]
    public void Recovery_CapsAtMaximaAndListsWhatItGives()
    {
        Start();
        Put(22);
        Steps(30);
        Assert.Equal((10, 5f, 0), (P._hp, P._mp, Pc._potionsCount));
        Assert.Equal("<color=#00FF00>+2 HP</color>\n<color=#0000FF>+2 MP</color>\n<color=#FFFFFF>+1 potions</color>", Find<TextDoober>()._text.text);
    }

    [Fact]
    public void AbilityUnlock_AlreadyUnlockedCopyIsRemovedAtLoadAndEventFiresOnce()
    {
        Start();
        var unlocks = Log(EventManager.onPlayerAbilityUnlock);
        var pickup = Find<AbilityUnlock>();
        Pc.UnlockAbility(AbilityId.DoubleJump);
        Pc.UnlockAbility(AbilityId.DoubleJump);
        // The copy checks at load whether the ability is unlocked, finds DoubleJump already
        // unlocked, and is gone after one frame; the original pickup stays.
        var copy = Object.Instantiate(pickup);
        Steps(1);
        Assert.True(copy == null);
        Assert.False(pickup == null);
        // Unlocking the same id twice raises onPlayerAbilityUnlock only once.
        Assert.Single(unlocks);
    }

    [Fact]
    public void Shop_SteppingUpBuysPopsTheItemAndSellsOut()
    {
        Start();
        var shop = Find<ShopPoint>();
        Put(32);
        Steps(2);
        // The $50 price is taken from the starting 100, leaving 50, and stock reaches 0.
        Assert.Equal(50, Pc._money);
        Assert.Equal(0, shop._stock);
        Assert.Equal("Coin purse\n$50", shop._dialog._text.text);
        var coin = SceneHelper._activeSceneHelper.GetComponentInChildren<MoneyItem>();
        // The bought coin is spawned with a strong upward velocity, so it pops out before it can
        // be collected.
        Assert.True(coin._rigidBody.velocity.y > 5);
        Steps(60);
        Assert.Equal(1, shop._dialog._canvasGroup.alpha);
        Assert.False(shop._itemPreviewGroup.gameObject.activeSelf);
        Assert.Equal(1, shop._soldOutIndicator._canvasGroup.alpha);
    }

    [Theory]
    [InlineData(0, 100, 100, 0)]
    [InlineData(1, 30, 30, 1)]
    public void Shop_BuysOnlyWhenAffordableAndInStock(int stock, int money, int moneyAfter, int stockAfter)
    {
        Start();
        var shop = Find<ShopPoint>();
        shop._stock = stock;
        Pc._money = money;
        Put(32);
        Steps(2);
        Assert.Equal((moneyAfter, stockAfter), (Pc._money, shop._stock));
        Assert.Equal("Coin purse\n$50", shop._dialog._text.text);
        // A MoneyItem is spawned only by a purchase, so it exists exactly when money changed.
        Assert.Equal(money != moneyAfter, SceneHelper._activeSceneHelper.GetComponentInChildren<MoneyItem>() != null);
    }
}
