/*
 * Exercises combat end to end through the W helpers: hazards, enemy state changes, sword and
 * launcher damage with knockback, projectile ownership, pooling and respawn, mp-spending platforms
 * and cuttable vines.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static W;
using S = BaseEnemyController.EnemyState;

public class CombatTests
{
    /// <summary>
    /// The cutting ability on the _sword object, used as a damage source apart from enemy weapons.
    /// </summary>
    static CutAbility Edge => Pc._sword.GetComponent<CutAbility>();
    static int LiveShots => BaseEntity.s_allEntities.OfType<BaseProjectile>().Count(p => p._isAlive);

    [Fact]
    public void Hazard_DamagesAndSendsPlayerBackToStart()
    {
        Start();
        Put(75);
        Steps(2);
        // Two steps on the hazard at x 75 cost 2 of 10 hp; the later checks show it sends the
        // entity back to x 0 without killing or healing it.
        Assert.Equal(8, P._hp);
        Steps(40);
        Assert.Equal(0, X, 2);
        Assert.True(P._isAlive);
        Assert.Equal(8, P._hp);
    }

    [Fact]
    public void Enemy_ChasesOnSightAttacksAfterTellAndHurtsPlayer()
    {
        Start();
        Steps(20);
        var c = Enemy().GetComponent<BaseEnemyController>();
        var tell = Enemy()._weapon._signalParticles.gameObject;
        Put(51);
        Steps(12);
        Assert.Equal(S.Chase, c._state);
        Steps(30);
        Assert.Equal(S.Attack, c._state);
        Assert.True(tell.activeSelf);
        Steps(70);
        // One attack after the tell costs 1 hp, and the tell is off again once it ends.
        Assert.Equal(9, P._hp);
        Assert.False(tell.activeSelf);
        Assert.Equal(10, ParticleManager.Instance._enemyHitParticles.particleCount);
    }

    [Fact]
    public void SwordEdge_HitsEnemyWithKnockbackAndCutsVines()
    {
        Start();
        Steps(20);
        var e = Enemy();
        Put(53.2f);
        Steps(8, KeyCode.RightArrow);
        // Enemy hp starts at 3, so below 3 means the edge landed; knockback must exceed 5 toward
        // +x.
        Assert.True(e._hp < 3);
        Assert.True(e._rigidBody.velocity.x > 5);
        Assert.True(ParticleManager.Instance._playerHitParticles.particleCount >= 10);
        var vines = Find<DestroyOnCut>();
        Put(47.2f);
        Steps(20, KeyCode.RightArrow);
        // Unity's overloaded equality reports a destroyed object as null, so this checks the vines
        // were destroyed.
        Assert.True(vines == null);
    }

    [Fact]
    public void Spawner_RefillsAfterDelayReusingTheDeadEnemy()
    {
        Start();
        var e = Enemy();
        var spawner = e.transform.parent;
        e.TakeDamage(3);
        Assert.False(e._isAlive);
        // Still dead after 100 steps and back within 30 more, as the same instance with full hp at
        // x 55, with no second actor added.
        Steps(100);
        Assert.False(e._isAlive);
        Steps(30);
        Assert.True(e._isAlive);
        Assert.Equal(3, e._hp);
        Assert.Single(spawner.GetComponentsInChildren<BaseEnemyActor>());
        Assert.Equal(55, e.transform.position.x, 2);
    }

    [Fact]
    public void CanDamage_NeedsLivingOwnerDamageableTargetAndNeverEnemyOnEnemy()
    {
        Start();
        var e = Enemy();
        // A weapon refuses when the first argument is another ability, when the target is an
        // enemy, when _isInvul is set, and once its owner has died.
        Assert.True(Edge.CanDamage(null, e));
        Assert.True(e._weapon.CanDamage(null, P));
        Assert.False(e._weapon.CanDamage(Edge, P));
        Assert.False(e._weapon.CanDamage(null, Enemy(true)));
        P._isInvul = true;
        Assert.False(e._weapon.CanDamage(null, P));
        P.TakeDamage(10);
        Assert.False(Edge.CanDamage(null, e));
    }

    [Fact]
    public void DealDamage_OncePerSwingUnlessMultiHitAndFinishingHitPushesHarder()
    {
        Start();
        var w = Enemy()._weapon;
        // Repeated hits in one swing count once, 10 to 9; Use starts a new swing, so the next hit
        // takes it to 8.
        w.DealDamage(P, P._collider);
        w.DealDamage(P, P._collider);
        Assert.Equal(9, P._hp);
        w.Use();
        w.DealDamage(P, P._collider);
        Assert.Equal(8, P._hp);
        var e = Enemy(true);
        Edge.DealDamage(e, e._collider);
        // A normal edge hit pushes at 15; the third hit finishes the 3-hp enemy and pushes 1.5
        // times as hard, 22.5.
        Assert.Equal(15, Mathf.Abs(e._rigidBody.velocity.x), 2);
        Edge.DealDamage(e, e._collider);
        Edge.DealDamage(e, e._collider);
        Assert.Equal(0, e._hp);
        Assert.Equal(22.5f, Mathf.Abs(e._rigidBody.velocity.x), 2);
        Assert.Equal(10, ParticleManager.Instance._deathParticles.particleCount);
    }

    [Fact]
    public void Launcher_ShootsAtPlayerWithRecoilAndTheBoltEndsOnHit()
    {
        Start();
        Steps(30);
        var e = Enemy(true);
        Put(60);
        e._weapon.Use();
        var bolt = Find<BaseProjectile>();
        Assert.Same(e, bolt._owner);
        Assert.True(bolt._rigidBody.velocity.x < -9);
        Assert.True(e._rigidBody.velocity.x > 0);
        Steps(40);
        Assert.Equal(9, P._hp);
        Assert.False(bolt._isAlive);
        Assert.False(bolt.gameObject.activeSelf);
    }

    [Fact]
    public void SwordEdge_DeflectsBoltBackToHurtItsShooter()
    {
        Start();
        Steps(30);
        var e = Enemy(true);
        Put(60);
        var bolt = e._weapon.LaunchProjectile(((BaseProjectileLauncher)e._weapon)._projectilePrefab, new Vector3(-10, 0), new Vector3(60.3f, 2));
        Steps(1);
        // After the sword touches the bolt its owner changes and its speed reverses past 9, so it
        // hurts its shooter, leaving 2 of 3 hp.
        Assert.Same(P, bolt._owner);
        Assert.True(bolt._rigidBody.velocity.x > 9);
        Steps(40);
        Assert.Equal(2, e._hp);
    }

    [Fact]
    public void EntityPool_GrowsWhileEveryInstanceIsAlive()
    {
        Start();
        var prefab = ((BaseProjectileLauncher)Enemy(true)._weapon)._projectilePrefab;
        // With the first instance still alive the pool cannot reuse it, so the second Spawn must
        // return a new object.
        Assert.NotSame(EntityPool.Spawn(prefab), EntityPool.Spawn(prefab));
    }

    [Fact]
    public void StrokeAbility_KeepsOnePlatformThatExpires()
    {
        Start();
        var mp = Log(EventManager.onPlayerMpChanged);
        P.Attack();
        Steps(2);
        // Each use spends 1 mp, reported as -1; a second use replaces the platform, keeping one
        // live, and 310 steps later it has expired.
        Assert.Equal(1, LiveShots);
        Assert.Equal(4, P._mp);
        Assert.Equal(new[] { -1f }, mp);
        Assert.True(CameraController.Instance._shakeDuration > 0);
        Steps(30);
        P.Attack();
        Steps(2);
        Assert.Equal(1, LiveShots);
        Assert.Equal(3, P._mp);
        Steps(310);
        Assert.Equal(0, LiveShots);
    }

    [Fact]
    public void DestroyOnCut_IgnoresACutBelowItsRequiredLevel()
    {
        Start();
        var vines = Find<DestroyOnCut>();
        vines._requiredCutLevel = 1;
        Put(47.2f);
        Steps(20, KeyCode.RightArrow);
        Assert.False(vines == null);
    }

    [Fact]
    public void Enemy_WandersAfterIdleAndTurnsAtALedge()
    {
        Start();
        var e = Enemy();
        var c = e.GetComponent<BaseEnemyController>();
        Steps(130);
        Assert.Equal(S.Wander, c._state);
        e.transform.position = new Vector3(109.7f, 0);
        e.Face(1);
        Steps(2);
        Assert.Equal(-1, e._facingDir);
        var prefab = e.GetComponentInParent<EntitySpawner>()._spawnPrefab;
        // With the prefab's actor link cleared, the spawned controller must find its actor itself
        // to reach Idle.
        prefab.GetComponent<BaseEnemyController>()._enemyActor = null;
        var lookedUp = EntityPool.Spawn(prefab, new Vector3(40, 0.5f), Quaternion.identity, null).GetComponent<BaseEnemyController>();
        Steps(1);
        Assert.Equal(S.Idle, lookedUp._state);
    }

    [Fact]
    public void Enemy_JumpsAnObstacleAhead()
    {
        Start();
        var e = Enemy();
        Steps(20);
        e.GetComponent<BaseEnemyController>().SetState(S.Wander);
        var wall = new GameObject("Wall").AddComponent<BoxCollider2D>();
        wall.transform.position = e.transform.position + new Vector3(e._facingDir * 0.9f, 0.5f);
        Steps(3);
        Assert.True(e._rigidBody.velocity.y > 1);
    }

    [Fact]
    public void Enemy_BacksAwayDuringCooldownWhenTooClose()
    {
        Start();
        Steps(20);
        var e = Enemy();
        var c = e.GetComponent<BaseEnemyController>();
        Put(51);
        Steps(112);
        Assert.Equal(S.Chase, c._state);
        Put(e.transform.position.x - 1.5f);
        Steps(30);
        // Crowded 1.5 units from its lower-x side during cooldown, the enemy halves its speed
        // limit and moves toward higher x.
        Assert.Equal(0.5f, e._maxSpeedMultiplier);
        Assert.True(e._rigidBody.velocity.x > 0);
    }

    [Fact]
    public void Enemy_GivesUpBeyondMaxRangeAndIgnoreBehaviourNeverChases()
    {
        Start();
        Steps(20);
        var c = Enemy().GetComponent<BaseEnemyController>();
        Put(51);
        Steps(12);
        Put(40);
        Steps(2);
        // Moving out to x 40 exceeds the max range and drops it to Idle; with Ignore it stays Idle
        // or Wander.
        Assert.Equal(S.Idle, c._state);
        c._behavior = BaseEnemyController.EncounterBehavior.Ignore;
        Put(52);
        Steps(30);
        Assert.Contains(c._state, new[] { S.Idle, S.Wander });
    }
}
