/*
 * Builds the whole game scene in code, under one root that stays inactive until every field is
 * wired: managers, the player with its hinged sword and platform-laying ability, the camera, the
 * UI, and a row of triggers, items, spawners and a shop along one strip of ground. Objects that
 * are only templates go under an inactive holder and are handed to spawners, the shop, the
 * launcher and the doober manager as prefabs. The helpers at the bottom create objects, bodies,
 * boxes, triggers and UI with positions local to their parent. A last pass fills every clip field
 * and usable hash, and only then is the root switched on.
 */
using System.Linq;
using UnityEngine;

// The one scene of the game, built from the real components: managers, UI, the player with its
// sword, the ground and one of each placeable kind along it. Ground is on layer 0, the player on 8,
// enemies on 9 and every trigger on 2, so ground rays and sight casts only hit the ground; the
// player's own triggers (checkpoints, tutorial, achievement) are on 10, which enemies pass through;
// the blade's solid box is on 11, which enemies and their bolts pass through, its edge trigger on 12.
public static class GameScene
{
    public static void Build()
    {
        // Enemies never collide with the player's own triggers, such as checkpoints and vines, so
        // those triggers only react to the player.
        Physics2D.IgnoreLayerCollision(9, 10);
        // Bolts are built on layer 9 like enemies, so this one call lets both pass through the
        // blade's solid box.
        Physics2D.IgnoreLayerCollision(11, 9);
        var root = new GameObject("Scene");
        // With the root inactive, the components added below do not run Awake until activation at
        // the end, so every field is already set when they first run.
        root.SetActive(false);
        var r = root.transform;
        // The template holder is inactive, so nothing under it updates or collides itself; its
        // objects only serve as prefabs.
        var h = Obj("Prefabs", r);
        h.SetActive(false);

        // The persistent audio manager first, so that its Start restores the volumes before Main's
        // Start plays the game music and the ambient sound.
        var am = Obj("Audio", r).AddComponent<AudioManager>();
        // Each audio role gets its own AudioSource on the same object; Status reads the music and
        // effect sources.
        am._bgmSource = am.gameObject.AddComponent<AudioSource>();
        am._ambientBgmSource = am.gameObject.AddComponent<AudioSource>();
        am._crossfadeBGM = am.gameObject.AddComponent<AudioSource>();
        am._sfxSource = am.gameObject.AddComponent<AudioSource>();

        var main = Obj("Main", r).AddComponent<Main>();
        Obj("SceneHelper", r).AddComponent<SceneHelper>();
        Obj("Achievements", r).AddComponent<AchievementManager>();
        var pm = Obj("Particles", r).AddComponent<ParticleManager>();
        pm._playerHitParticles = Particles("PlayerHit", pm.transform);
        pm._enemyHitParticles = Particles("EnemyHit", pm.transform);
        pm._deathParticles = Particles("Death", pm.transform);
        pm._healParticles = Particles("Heal", pm.transform);
        // The doober template lives under the inactive holder and is handed to the doober manager
        // below.
        var doober = Obj("Doober", h.transform, 0, 0, 5);
        Body(doober);
        doober.AddComponent<TextDoober>()._text = doober.AddComponent<TextMesh>();
        Obj("Doobers", r).AddComponent<TextDooberManager>()._dooberPrefab = doober;

        var stages = Obj("StageManager", r).AddComponent<StageManager>();
        // Three stage roots sit 30 units apart, at x = 0, 30 and 60.
        stages._stages = new[] { Obj("Stage0", r), Obj("Stage1", r, 30), Obj("Stage2", r, 60) };
        stages._dragonRoom = Obj("DragonRoom", r, 30);

        // Centred at x = 50 and y = -0.5 with size 120 x 1, the ground spans x from -10 to 110,
        // and its top is at y = 0.
        Box(Obj("Ground", r, 50, -0.5f), 120, 1, false);

        // Player: pivot at the centre of its 0.8 x 1.6 box, standing on y = 0.
        var p = Obj("Player", r, 0, 0.8f, 8);
        var actor = p.AddComponent<PlayerActor>();
        actor._rigidBody = Body(p);
        actor._collider = Box(p, 0.8f, 1.6f, false);
        // The chained assignment starts the player at full health, and the next line does the same
        // for mana.
        actor._maxHP = actor._hp = 10;
        actor._maxMp = actor._mp = 5;
        actor._model = Obj("Model", p.transform, 0, 0, 8);
        var anim = actor._animator = actor._model.AddComponent<SpriteAnimator>();
        anim._renderer = actor._sprite = actor._model.AddComponent<SpriteRenderer>();
        // Status names the current animation by finding which of these three holds the renderer's
        // sprite.
        anim._animations = new[] { anim._idleAnim = Anim("Idle", 2), anim._moveAnim = Anim("Move", 4), anim._fallAnim = Anim("Fall", 1) };

        var s = Obj("Sword", p.transform, 0, 0, 8);
        Body(s);
        var sword = s.AddComponent<Sword>();
        (sword._swordJoint = s.AddComponent<HingeJoint2D>()).connectedBody = actor._rigidBody;
        var blade = Obj("Model", s.transform, 0, 0, 11);
        sword._model = blade.transform;
        // The box is 0.2 x 2 with its offset at y = 1, so the blade runs from the hinge at 0 out
        // to 2 along the sword's local up.
        Box(blade, 0.2f, 2, false, 1);
        // End marks the tip, at the far end of the 2-long blade.
        sword._end = Obj("End", blade.transform, 0, 2, 8).transform;
        sword._swordSpriteRenderer = Obj("Sprite", blade.transform, 0, 0, 8).AddComponent<SpriteRenderer>();
        // Status reports the sword's length as the index of the current sprite in this array of
        // four, or -1 if none matches.
        sword._swordSprites = Sprites(4);
        sword._scrapParticles = Particles("Scrap", s.transform);
        // The sword is also a weapon: its edge (a trigger beside the blade's solid box) hurts and cuts
        // what it sweeps through and deflects projectiles.
        Box(Obj("Edge", blade.transform, 0, 0, 12), 0.3f, 2, true, 1);
        var edge = s.AddComponent<CutAbility>();
        edge._canDeflectProjectiles = true;
        edge._owner = actor;
        edge._model = blade;
        edge._animTime = 0;
        edge._allowMultiHit = true;

        // The player's ability: Attack() (no key; a menu or mobile button would call it) lays a platform.
        var stroke = Obj("Stroke", p.transform, 0, 0, 8).AddComponent<StrokeAbility>();
        actor._weapon = stroke;
        stroke._owner = actor;
        stroke._model = Obj("Model", stroke.transform, 0, 0, 8);
        stroke._mpCost = 1;
        // The spawn point is 1.5 ahead of the player's pivot and 1 below it; with the pivot at y =
        // 0.8, that is 0.2 under the ground top.
        stroke._platformSpawnPoint = Obj("PlatformSpawn", p.transform, 1.5f, -1).transform;
        // The platform template is a static, solid box 2 x 0.25 that lasts 5 s, on layer 0, so the
        // actors' ground ray counts it as ground.
        stroke._platformPrefab = Projectile(h.transform, "Platform", 5, 2, 0.25f, false, 0);

        // The controller starts at the player's pivot height of 0.8.
        var camCtl = Obj("CameraController", r, 0, 0.8f).AddComponent<CameraController>();
        var cam = Obj("Camera", camCtl.transform).AddComponent<Camera>();
        camCtl._cam = cam.transform;
        camCtl._followTarget = actor;
        camCtl._lookAheadoffset = 2;
        // These two marker transforms hold the corner points (-1, 2) and (101, 20) for the camera
        // controller.
        camCtl._minBounds = Obj("MinBounds", r, -1, 2).transform;
        camCtl._maxBounds = Obj("MaxBounds", r, 101, 20).transform;
        main._camController = camCtl;

        var pc = Obj("PlayerController", r).AddComponent<PlayerController>();
        pc._playerActor = actor;
        pc._sword = sword;
        pc._camera = cam;
        // The respawn point is the player's start, (0, 0.8); the root sits at the origin, so local
        // and world positions agree.
        pc._respawnPos = p.transform.position;

        var ui = Obj("UI", r, 0, 0, 5).transform;
        Obj("PauseButton", ui, 0, 0, 5).AddComponent<PauseButtonUI>();
        var mc = Obj("MobileControls", ui, 0, 0, 5).AddComponent<MobileControlsUI>();
        // This local helper adds one hold button under the mobile controls; Program presses these
        // by name when run with --mobile.
        HoldButtonUI Btn(string n) => Obj(n, mc.transform, 0, 0, 5).AddComponent<HoldButtonUI>();
        mc._moveLeft = Btn("MoveLeft");
        mc._moveRight = Btn("MoveRight");
        mc._swordLeft = Btn("SwordLeft");
        mc._swordRight = Btn("SwordRight");
        // UI<T> starts every panel at alpha 0, so the fader begins invisible.
        UI<Fader>("Fader", ui);

        // Along the ground, left to right.
        Cp(r, 0)._isStart = true;
        // The tutorial trigger is 3 wide and on layer 10, so only the player sets it off; its hint
        // is created at alpha 0.
        var tut = Trigger<TutorialTrigger>("Tutorial", r, 5, 3, 10);
        tut._text = UI<TextUI>("Hint", tut.transform, 0, 2);
        tut._text._text.text = "D walks right, A left; arrow keys or mouse buttons turn the sword";
        // Reaching x = 10 hands the completion trigger the tutorial it belongs to.
        Trigger<TutorialCompleteTrigger>("TutorialComplete", r, 10, 1, 10)._target = tut;
        Trigger<MoneyItem>("Money", r, 14)._value = 10;
        var stat = Trigger<StatIncreaseItem>("StatIncrease", r, 18);
        // The chained assignment raises max HP, max MP, attack and max potions by one each.
        stat._maxHp = stat._maxMp = stat._baseAtk = stat._maxPotions = 1;
        var rec = Trigger<RecoveryItem>("Recovery", r, 22);
        rec._hpRecoveryAmount = 2;
        rec._mpRecoveryAmount = 2;
        rec._potionsCount = 1;
        Trigger<AbilityUnlock>("DoubleJump", r, 26)._ability = AbilityId.DoubleJump;

        var shop = Trigger<ShopPoint>("Shop", r, 32, 2);
        // The shop's goods are this template: a solid 0.5 box with its own body that holds 20
        // money.
        var coin = Obj("ShopCoin", h.transform, 0, 0, 2);
        Body(coin);
        Box(coin, 0.5f, 0.5f, false);
        coin.AddComponent<MoneyItem>()._value = 20;
        // The shop is an invulnerable actor that offers one item at a cost of 50.
        shop._isInvul = true;
        shop._itemPrefab = coin;
        shop._stock = 1;
        shop._cost = 50;
        shop._itemName = "Coin purse";
        shop._itemSprite = new Sprite();
        // The preview is created at alpha 1, so it shows from the start, unlike the sold-out sign
        // and the dialog.
        shop._itemPreviewGroup = UI<TextUI>("Preview", shop.transform, 0, 2, 1);
        shop._itemPreviewRenderer = shop._itemPreviewGroup.gameObject.AddComponent<SpriteRenderer>();
        var soldOut = UI<TextUI>("SoldOut", shop.transform, 0, 2);
        soldOut._text.text = "Sold out";
        shop._soldOutIndicator = soldOut;
        shop._dialog = UI<TextUI>("Dialog", shop.transform, 0, 3);

        Cp(r, 38);
        Trigger<AchievementTrigger>("Achievement", r, 44, 1, 10)._id = AchievementId.FirstStage;
        // The vines are on layer 10, so enemies pass through them.
        Trigger<DestroyOnCut>("Vines", r, 48, 1, 10);
        // Passing null makes a melee enemy; the ranged spawner below passes the bolt template
        // instead.
        Obj("Spawner", r, 55, 0).AddComponent<EntitySpawner>()._spawnPrefab = Enemy(h.transform, actor, null);
        // The bolt is a dynamic 0.3 square trigger that lasts 3 s, on the enemy layer.
        var bolt = Projectile(h.transform, "Bolt", 3, 0.3f, 0.3f, true, 9);
        // With gravity at 0, a bolt flies straight from where it is launched.
        bolt.GetComponent<Rigidbody2D>().gravityScale = 0;
        Obj("RangedSpawner", r, 65, 0).AddComponent<EntitySpawner>()._spawnPrefab = Enemy(h.transform, actor, bolt);
        // The hazard is 2 wide and deals 2 damage.
        Trigger<HazardArea>("Hazard", r, 75, 2)._damage = 2;

        // Placeholder clips in every clip field; hashes that OnValidate would compute in Unity.
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // GetFields returns public fields, so every public AudioClip or AudioClip[] field gets
            // a clip named after that field; that name is what Status prints for music and sounds.
            // The search includes inactive objects, so templates are covered too.
            foreach (var f in c.GetType().GetFields())
                if (f.FieldType == typeof(AudioClip)) f.SetValue(c, new AudioClip { name = f.Name });
                else if (f.FieldType == typeof(AudioClip[])) f.SetValue(c, new[] { new AudioClip { name = f.Name } });
            if (c is BaseUsable u)
            {
                // This is the same hashing Anim uses for each SpriteAnimData's _id, so a usable's
                // id string and an animation name produce equal numbers when they match.
                u._animIdHash = Animator.StringToHash(u._animId);
                u._ownerAnimIdHash = Animator.StringToHash(u._ownerAnimId);
            }
        }
        // Activation runs Awake and then Start for everything under the root except the templates,
        // whose holder stays inactive.
        root.SetActive(true);
    }

    // Enemy prefab: pivot at its feet; a melee weapon, or a launcher shooting bolts at the player,
    // beside (not under) its model.
    static GameObject Enemy(Transform parent, PlayerActor player, GameObject bolt)
    {
        // Everything in the enemy is on layer 9, so it passes through the player's triggers and
        // the blade's solid box.
        var e = Obj("Enemy", parent, 0, 0, 9);
        var actor = e.AddComponent<BaseEnemyActor>();
        actor._rigidBody = Body(e);
        // A 0.8 x 1 box with a y offset of 0.5 puts the bottom edge at the pivot, which is the
        // feet.
        actor._collider = Box(e, 0.8f, 1, false, 0.5f);
        actor._maxHP = 3;
        actor._model = Obj("Model", e.transform, 0, 0, 9);
        actor._sprite = actor._model.AddComponent<SpriteRenderer>();
        e.AddComponent<BaseEnemyController>()._enemyActor = actor;
        var w = Obj("Weapon", e.transform, 0, 0, 9);
        // The weapon's body is kinematic, so gravity and impulses do not move it.
        Body(w).bodyType = RigidbodyType2D.Kinematic;
        var weapon = actor._weapon = bolt == null ? w.AddComponent<BaseWeapon>() : w.AddComponent<BaseProjectileLauncher>();
        if (weapon is BaseProjectileLauncher launcher)
        {
            launcher._projectilePrefab = bolt;
            launcher._attackTarget = player;
            // Only ranged enemies get an attack range, from 3 to 6.
            var ctl = e.GetComponent<BaseEnemyController>();
            ctl._minAttackRange = 3;
            ctl._maxAttackRange = 6;
        }
        weapon._owner = actor;
        weapon._animTime = 0.3f;
        weapon._cooldownTime = 1;
        weapon._model = Obj("Model", w.transform, 0, 0, 9);
        // Only the melee weapon gets a hitbox: a 1 x 0.4 trigger offset 0.8 ahead and 0.5 up. The
        // argument order is Y offset, then X.
        if (bolt == null) Box(weapon._model, 1, 0.4f, true, 0.5f, 0.8f);
        // The tell particles sit 1.2 above the weapon's origin.
        weapon._signalParticles = Particles("Tell", w.transform, 0, 1.2f);
        return e;
    }

    // A pooled projectile: a bolt (dynamic trigger) or a platform (static, solid, on the ground layer).
    static GameObject Projectile(Transform parent, string name, float lifeTime, float w, float h, bool bolt, int layer)
    {
        var go = Obj(name, parent, 0, 0, layer);
        // Only bolts get a body; a platform without one stays where it is spawned.
        if (bolt) Body(go);
        // A bolt is a trigger that passes through things, while a platform is solid and can be
        // stood on.
        Box(go, w, h, bolt);
        var proj = go.AddComponent<BaseProjectile>();
        proj._lifeTime = lifeTime;
        // Only bolts can be deflected, which matches the sword edge's deflect flag.
        proj._canBeDeflected = bolt;
        // This zeroes the attack duration and both impulses for every projectile.
        proj._animTime = proj._attackImpulseForce = proj._attackUpImpulseForce = 0;
        proj._model = Obj("Model", go.transform, 0, 0, layer);
        return go;
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, int layer = 0)
    {
        // A child does not take its parent's layer, so every call states its own layer, and 0 is
        // the default.
        var go = new GameObject(name) { layer = layer };
        go.transform.parent = parent;
        // The position is set after parenting, so x and y are relative to the parent.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Rigidbody2D Body(GameObject go) => go.AddComponent<Rigidbody2D>();

    /// <summary>
    /// Note the parameter order: the Y offset comes before the X offset.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger, float offY = 0, float offX = 0)
    {
        var b = go.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        b.offset = new Vector2(offX, offY);
        b.isTrigger = trigger;
        return b;
    }

    // A trigger standing on the ground, centred at y = 1.
    static T Trigger<T>(string name, Transform parent, float x, float w = 1, int layer = 2) where T : Component
    {
        // With a height of 2 centred at y = 1, the box reaches from the ground top at 0 up to 2.
        // Items default to layer 2; player-only triggers pass 10.
        var go = Obj(name, parent, x, 1, layer);
        Box(go, w, 2, true);
        return go.AddComponent<T>();
    }

    static CheckPointTrigger Cp(Transform parent, float x)
    {
        // Checkpoints are on layer 10, so enemies pass through them.
        var c = Trigger<CheckPointTrigger>("CheckPoint", parent, x, 1, 10);
        c._particleSystem = Particles("Particles", c.transform);
        return c;
    }

    /// <summary>
    /// The particle object stays on layer 0 because it has no collider.
    /// </summary>
    static ParticleSystem Particles(string name, Transform parent, float x = 0, float y = 0) => Obj(name, parent, x, y).AddComponent<ParticleSystem>();

    static T UI<T>(string name, Transform parent, float x = 0, float y = 0, float alpha = 0) where T : BaseUI
    {
        // Everything made here is on layer 5.
        var u = Obj(name, parent, x, y, 5).AddComponent<T>();
        (u._canvasGroup = u.gameObject.AddComponent<CanvasGroup>()).alpha = alpha;
        // TextUI also gets a TextMesh, which Status lists as shown text.
        if (u is TextUI t) t._text = u.gameObject.AddComponent<TextMesh>();
        return u;
    }

    /// <summary>
    /// Each element is a separate Sprite instance, so Array.IndexOf can tell the frames apart.
    /// </summary>
    static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(_ => new Sprite()).ToArray();

    static SpriteAnimData Anim(string name, int frames)
    {
        var a = ScriptableObject.CreateInstance<SpriteAnimData>();
        // Both the asset name and _name are set; Status prints _name.
        a.name = a._name = name;
        a._id = Animator.StringToHash(name);
        a._loops = true;
        a._frames = Sprites(frames);
        a._frameData = new SpriteFrameData[0];
        return a;
    }
}
