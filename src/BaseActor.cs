/*
 * Gives walking, jumping actors their movement and stats. Each controlled fixed step counts down
 * any stun, raycasts down for ground, eases horizontal velocity toward the commanded speed while
 * grounded, caps the fall speed when gliding, and feeds speed and grounding to the animator. Move,
 * Jump, DropDown and Stun only set state or velocity that this step then works with. The stat
 * methods adjust HP, MP and attack, and death or revival hides or shows the model.
 */
using UnityEngine;

public class BaseActor : BaseEntity
{
    /// <summary>
    /// Always -1 or 1, as set by Face.
    /// </summary>
    public int _facingDir = 1;
    public int _baseAtk;
    public bool _isInvul;
    public bool _isGrounded;
    public bool _isStunned;
    public bool _canGlide;
    /// <summary>
    /// Counts the jump taken from the ground, so 1 means no air jumps after it.
    /// </summary>
    public int _maxNumJumps = 1;
    public float _maxSpeedMultiplier = 1;
    public float _moveSpeed = 5;
    public float _acceleration = 50;
    public float _jumpForce = 8;
    public float _glideSpeed = 2;
    public float _mp;
    public float _maxMp;
    public BaseWeapon _weapon;

    /// <summary>
    /// Set by Move and read on each fixed step, so a direction stays in effect until it is changed.
    /// </summary>
    protected float _moveDir;
    protected int _numJumps;
    protected float _stunTimer;

    protected override void ControlledFixedUpdate()
    {
        base.ControlledFixedUpdate();

        if (_isStunned)
        {
            _stunTimer -= Time.deltaTime;
            // Stun ends on the first step where the timer reaches 0 or below.
            _isStunned = _stunTimer > 0;
        }

        // Actors without a body stop here, after the stun countdown but before any ground check or
        // steering.
        if (_rigidBody == null) return;

        Bounds bounds = _collider.bounds;
        bool wasGrounded = _isGrounded;
        // The ray starts at the collider's centre and reaches 0.1 past its bottom; for the
        // player's 1.6-tall box that is 0.9. Only layer 0, meaning the ground and the platforms,
        // counts.
        _isGrounded = Physics2D.Raycast(bounds.center, Vector2.down, bounds.extents.y + 0.1f, LayerUtils.DEFAULT_MASK).collider != null;
        // Landing resets the jump count, so the air jumps are available again.
        if (_isGrounded && !wasGrounded) _numJumps = 0;

        // In the air or stunned, velocity is left to physics, so knockback plays out.
        Vector2 velocity = _rigidBody.velocity;
        if (_isGrounded && !_isStunned)
        {
            float step = _acceleration * Time.deltaTime;
            // The change is limited to one step per frame: with an acceleration of 50 and a 0.02 s
            // step, that is 1 per step, so going from rest to a speed of 5 takes 5 steps.
            velocity.x += Mathf.Clamp(_moveDir * _moveSpeed * _maxSpeedMultiplier - velocity.x, -step, step);
        }
        // With the default of 2, the fall speed never exceeds 2; the cap applies whether or not
        // the actor is grounded.
        if (_canGlide) velocity.y = Mathf.Max(velocity.y, -_glideSpeed);
        _rigidBody.velocity = velocity;

        if (_animator != null)
        {
            _animator._isGrounded = _isGrounded;
            // The speed is passed as a fraction of _moveSpeed and can exceed 1 when the multiplier
            // is above 1.
            _animator.SetMoveSpeed(Mathf.Abs(velocity.x) / _moveSpeed);
        }
    }

    public void Move(float dir)
    {
        _moveDir = dir;
        // A direction of 0 stops the actor but keeps it facing the same way.
        if (dir != 0) Face(dir);
    }

    public void Face(float dir)
    {
        _facingDir = dir < 0 ? -1 : 1;
        // The model is mirrored by a 180 degree yaw instead of a negative scale.
        _model.transform.localRotation = Quaternion.Euler(0, dir < 0 ? 180 : 0, 0);
    }

    public void Jump()
    {
        // An actor that walks off a ledge still has 0 jumps used, so with _maxNumJumps at 1 it
        // gets one jump in the air.
        if (!_isGrounded && _numJumps >= _maxNumJumps) return;

        // A ground jump counts as 1, and each air jump adds one.
        _numJumps = _isGrounded ? 1 : _numJumps + 1;
        // The vertical speed is set directly, so _jumpForce is a speed and the fall speed before
        // the jump does not matter.
        _rigidBody.velocity = new Vector2(_rigidBody.velocity.x, _jumpForce);
    }

    public void DropDown()
    {
        if (!_isGrounded) return;

        _collider.enabled = false;
        // The collider is off for 0.25 s, during which the actor collides with nothing, and
        // DelayCall then turns it back on.
        DelayCall(() => _collider.enabled = true, 0.25f);
    }

    public void Stun(float duration)
    {
        _isStunned = true;
        // A new stun replaces whatever time is left instead of adding to it.
        _stunTimer = duration;
    }

    public virtual void Attack()
    {
        // Does nothing when no weapon is set.
        _weapon?.QueueUsage();
    }

    public bool CanTakeDamage()
    {
        return _isAlive && !_isInvul;
    }

    public bool HasEnoughMP(float amount)
    {
        return _mp >= amount;
    }

    public virtual void ConsumeMp(float amount)
    {
        // There is no floor at 0; HasEnoughMP is the check.
        _mp -= amount;
    }

    public virtual void AddMp(float amount)
    {
        // Restoring MP never goes above the maximum.
        _mp = Mathf.Min(_mp + amount, _maxMp);
    }

    public virtual void AddMaxHp(int amount)
    {
        _maxHP += amount;
        // The current HP rises by the same amount, so raising the maximum also heals; AddMaxMp
        // does the same for MP.
        _hp += amount;
    }

    public virtual void AddMaxMp(float amount)
    {
        _maxMp += amount;
        _mp += amount;
    }

    public virtual void AddBaseAtk(int amount)
    {
        _baseAtk += amount;
    }

    protected override void Kill()
    {
        base.Kill();
        ParticleManager.Instance.EmitDeathParticles(transform.position);
        if (_model != null) _model.SetActive(false);
    }

    protected override void Revive()
    {
        base.Revive();
        if (_model != null) _model.SetActive(true);
    }
}
