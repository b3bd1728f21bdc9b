/*
 * Shared base for owned, usable items. Use spends the owner's MP, faces the model, plays sound and
 * animations, shows the model for _animTime and starts the cooldown. ControlledUpdate counts down
 * the cooldown, fires a queued use once CanUse allows it, and drops the queue after
 * _queueCancelTime. Animation names are hashed in OnValidate.
 */
using UnityEngine;

public class BaseUsable : BaseEntity
{
    public static readonly int ANIM_IS_FACING_RIGHT = Animator.StringToHash("IsFacingRight");

    public BaseActor _owner;
    public string _ownerAnimId = string.Empty;
    public string _animId = string.Empty;
    public bool _autoAnimTime = true;
    public float _animTime = 0.25f;
    public float _cooldownTime = 0.25f;
    public float _mpCost;
    public float _queueCancelTime = 0.1f;
    public int _ownerAnimIdHash;
    public int _animIdHash;
    public bool _handleDirectionalChanges = true;

    public AudioClip[] _sfx;
    public float _volume = 0.3f;

    protected float _cooldownTimer;
    protected bool _queued;
    protected float _queueCancelTimer;

    /// <summary>
    /// OnValidate runs in the editor when values change, so the stored hashes do not follow _animId
    /// changes made at runtime.
    /// </summary>
    protected override void OnValidate()
    {
        _ownerAnimIdHash = Animator.StringToHash(_ownerAnimId);
        _animIdHash = Animator.StringToHash(_animId);
    }

    protected override void Init()
    {
        base.Init();

        // The use time is taken from the animation length when that animation's data is found;
        // otherwise the set value stays.
        if (_autoAnimTime && _animator != null)
        {
            SpriteAnimData animData = _animator.GetAnimData(_animIdHash);

            if (animData != null)
            {
                _animTime = animData.GetTotalAnimTime();
            }
        }
    }

    protected override void FirstUpdate()
    {
        base.FirstUpdate();

        // When there is a use animation, the model stays hidden and is shown only during Use.
        if (_animTime > 0)
        {
            _model.SetActive(false);
        }
    }

    protected override void ControlledUpdate()
    {
        base.ControlledUpdate();

        if (_cooldownTimer > 0)
        {
            _cooldownTimer -= Time.deltaTime;
        }

        // A queued use waits out the cooldown: queued with 0.05 s of cooldown left and a 0.1 s
        // cancel window, it fires once the cooldown reaches zero, inside the window.
        if (_queued && CanUse())
        {
            Use();
            _queued = false;
        }

        if (_queueCancelTimer > 0)
        {
            _queueCancelTimer -= Time.deltaTime;
            if (_queueCancelTimer <= 0) _queued = false;
        }
    }

    public void SetOwner(BaseActor actor)
    {
        _owner = actor;
    }

    public void QueueUsage()
    {
        _queued = true;
        _queueCancelTimer = _queueCancelTime;
    }

    public virtual bool CanUse()
    {
        // An unowned item needs only its cooldown to have expired.
        return _cooldownTimer <= 0 && (_owner == null || _owner.HasEnoughMP(_mpCost));
    }

    public virtual void Use()
    {
        _owner?.ConsumeMp(_mpCost);
        // A _facingDir of zero counts as facing right.
        SetFacing(_owner == null || _owner._facingDir >= 0);
        AudioManager.Instance.PlayOneShot(_sfx, _volume);

        if (_owner != null && _owner._animator != null)
        {
            _owner._animator.Play(_ownerAnimIdHash);
        }

        if (_animTime > 0)
        {
            // Cancelling drops any pending hide from an earlier use, so it cannot hide the model
            // partway through this one.
            LeanTween.cancel(gameObject);
            _model.SetActive(true);

            if (_animator != null)
            {
                _animator.Play(_animIdHash);
            }

            LeanTween.delayedCall(gameObject, _animTime, () => _model.SetActive(false));
        }

        _cooldownTimer = _cooldownTime;
    }

    public virtual void SetFacing(bool isFacingRight)
    {
        if (!_handleDirectionalChanges) return;
        // A 180 degree turn around Y mirrors the model to face left.
        _model.transform.localRotation = Quaternion.Euler(0, isFacingRight ? 0 : 180, 0);
    }
}
