/*
 * Gives entities a shared lifecycle. Awake registers the instance in the static s_allEntities list
 * and runs Init once, which revives it to full HP and fills any unassigned component references
 * from its children. Each step has a public Trigger method that guards a protected virtual hook:
 * Init runs at most once, Revive only when dead, Kill only when alive, and the update hooks only
 * while alive. Damage lowers _hp and plays hurt or death sounds; at zero it goes through OnDeath
 * to Kill. Coroutine helpers run delayed actions and flicker the sprite.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BaseEntity : MonoBehaviour, IShowHide
{
    public static float FLICKER_TIME = 0.2f;
    /// <summary>
    /// Filled in Awake and emptied in OnDestroy, so it holds each registered entity that has not
    /// been destroyed.
    /// </summary>
    public static List<BaseEntity> s_allEntities = new List<BaseEntity>();
    public static readonly int ANIM_ID_DEATH = Animator.StringToHash("death");

    public GameObject _prefab;
    public GameObject _model;
    public Rigidbody2D _rigidBody;
    public Collider2D _collider;
    public SpriteRenderer _sprite;
    public SpriteAnimator _animator;
    public AudioClip[] _deathSounds;
    public AudioClip[] _onDamageSounds;
    /// <summary>
    /// With the default -1, Revive sets _hp to -1, so TakeDamage and Heal both return without
    /// changing anything.
    /// </summary>
    public int _maxHP = -1;
    public int _hp = -1;
    public float _deathVolume = 0.5f;
    public float _onDamageVolume = 0.3f;

    public bool _initialized { get; protected set; }
    public bool _isAlive { get; protected set; }

    protected Dictionary<int, bool> _animParamCache = new Dictionary<int, bool>();
    /// <summary>
    /// Lets FirstUpdate run once, on the first TriggerUpdate call made while alive, rather than in
    /// Init.
    /// </summary>
    protected bool _firstUpdate = true;
    protected BaseEntity _sourceOfDeath;

    protected virtual void OnValidate()
    {

    }

    protected virtual void Awake()
    {
        s_allEntities.Add(this);
        TriggerInit();
    }

    protected virtual void OnDestroy()
    {
        s_allEntities.Remove(this);
    }

    public void TriggerInit()
    {
        if (_initialized) return;
        Init();
    }

    protected virtual void Init()
    {
        // Revive runs before the component lookups below, so a Revive override sees only
        // references assigned in the inspector.
        TriggerRevive();
        _initialized = true;

        if (_sprite == null)
        {
            _sprite = GetComponentInChildren<SpriteRenderer>();
        }

        if (_animator == null)
        {
            _animator = GetComponentInChildren<SpriteAnimator>();
        }

        if (_rigidBody == null)
        {
            _rigidBody = GetComponentInChildren<Rigidbody2D>();
        }

        if (_collider == null)
        {
            _collider = GetComponentInChildren<Collider2D>();
        }
    }

    public void TriggerRevive()
    {
        if (_isAlive) return;
        Revive();
    }

    protected virtual void Revive()
    {
        _isAlive = true;
        _hp = _maxHP;
    }

    public void TriggerKill()
    {
        if (!_isAlive) return;
        Kill();
    }

    /// <summary>
    /// An entity dies from damage equal to its HP: with _hp 3, WillDie(3) is true and WillDie(2) is
    /// false.
    /// </summary>
    public virtual bool WillDie(int damageAmount)
    {
        return _hp <= damageAmount;
    }

    public virtual void Heal(int amount)
    {
        // Dead entities cannot be healed, and the result is capped at _maxHP: _hp 3, _maxHP 5,
        // Heal(4) gives 5.
        if (_hp > 0) _hp = Mathf.Min(_hp + amount, _maxHP);
    }

    public virtual void TakeDamage(int amount = 1, BaseEntity source = null, bool playDeathSound = true)
    {
        if (_hp <= 0) return;

        // Example: _hp 2, amount 3 gives -1, which is raised to 0. The source is recorded, the
        // death sound plays, and OnDeath leads to Kill.
        _hp -= amount;

        if (_hp <= 0)
        {
            _hp = 0;
            _sourceOfDeath = source;

            if (playDeathSound) AudioManager.Instance.PlayOneShot(_deathSounds, _deathVolume);

            OnDeath();
        }
        else
        {
            AudioManager.Instance.PlayOneShot(_onDamageSounds, _onDamageVolume);
        }
    }

    public virtual void OnDeath()
    {
        // Routing through TriggerKill keeps Kill from running twice for an entity that is already
        // dead.
        TriggerKill();
    }

    protected virtual void Kill()
    {
        _isAlive = false;
    }

    public void TriggerUpdate()
    {
        // Nothing in this class calls the Trigger update methods; their hooks run only when an
        // outside caller invokes them, and only while alive.
        if (!_isAlive) return;

        if (_firstUpdate)
        {
            _firstUpdate = false;
            FirstUpdate();
        }

        ControlledUpdate();
    }

    protected virtual void FirstUpdate()
    {

    }

    protected virtual void ControlledUpdate()
    {

    }

    public void TriggerFixedUpdate()
    {
        if (!_isAlive) return;
        ControlledFixedUpdate();
    }

    protected virtual void ControlledFixedUpdate()
    {

    }

    public void TriggerLateUpdate()
    {
        if (!_isAlive) return;
        ControlledLateUpdate();
    }

    protected virtual void ControlledLateUpdate()
    {

    }

    public virtual void Show(bool instant = false)
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide(bool instant = false)
    {
        gameObject.SetActive(false);
    }

    public void DelayCall(System.Action action, float delay)
    {
        // A Unity coroutine stops when this object is deactivated or destroyed, so a pending
        // action is then skipped.
        StartCoroutine(HandleDelayCall(action, delay));
    }

    protected IEnumerator HandleDelayCall(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public virtual void Flicker(float duration = 0.25f)
    {
        if (_sprite == null) return;

        StartCoroutine(HandleFlicker(duration));
    }

    protected virtual IEnumerator HandleFlicker(float duration)
    {
        // Visibility starts on. With duration 0.25 and FLICKER_TIME 0.2, the sprite is visible for
        // about 0.2 s, hidden for the last 0.05 s, and then restored.
        bool on = true;
        float flickerTimer = 0;

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            flickerTimer += Time.deltaTime;
            // The timer resets at each toggle, so the alpha toggles every FLICKER_TIME.
            if (flickerTimer >= FLICKER_TIME) { on = !on; flickerTimer = 0; }
            SetAlpha(on ? 1 : 0);
            yield return new WaitForEndOfFrame();
        }

        // Full alpha is restored at the end, so the sprite is never left hidden.
        SetAlpha(1);
    }

    protected virtual void SetAlpha(float a)
    {
        Color c = _sprite.color;
        c.a = a;
        _sprite.color = c;
    }
}
