/*
 * Grows or shrinks a hinged sword one step at a time. Each step changes its length scale, sprite,
 * graphic offset, mass, centre of mass and the player's base attack by 1. A motor on the hinge can
 * spin it. Collisions move scrape particles to the contact point and play a hit sound, limited by
 * a cooldown timer.
 */
using UnityEngine;

public class Sword : MonoBehaviour
{
    public HingeJoint2D _swordJoint;
    public Transform _model;
    public Transform _end;
    public SpriteRenderer _swordSpriteRenderer;
    public Sprite[] _swordSprites;
    public float _swordGrowthIncrement = 1.1f;
    public float _swordMassIncrement = 0.25f;
    public float _graphicShiftIncrement = 0.05f;
    public float _lastFormIncrement = 1.2f;
    public float _lastFormGraphicShift = 0.05f;
    public ParticleSystem _scrapParticles;
    public AudioClip[] _hitSfx;
    public float _hitVolume = 0.5f;
    public float _hitSFXDelay = 0.25f;

    /// <summary>
    /// The step, from 0 up to the last sprite index; it selects the sprite and scales the length.
    /// </summary>
    protected int _length;

    protected float _hitSFXTimer;

    protected void Update()
    {
        if (_hitSFXTimer > 0)
        {
            _hitSFXTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// True at the last sprite index, the maximum _length.
    /// </summary>
    public bool isLastForm => _length >= _swordSprites.Length - 1;

    public void Grow()
    {
        if (_length >= _swordSprites.Length - 1)
        {
            return;
        }

        _length++;

        var scale = _model.localScale;
        // With 4 sprites, increment 1.1 and last-form 1.2: length 1 gives 2.1, length 2 gives 3.2,
        // and length 3, the last form, gives 4.6.
        scale.y = 1 + (_length * (isLastForm ? _lastFormIncrement : _swordGrowthIncrement));
        _model.localScale = scale;

        _swordJoint.attachedRigidbody.mass += _swordMassIncrement;

        PlayerController.Instance._playerActor.AddBaseAtk(1);

        UpdateSwordState();
    }

    public void Shrink()
    {
        if (_length <= 0) return;
        _length--;

        var scale = _model.localScale;
        scale.y = 1 + (_length * (isLastForm ? _lastFormIncrement : _swordGrowthIncrement));
        _model.localScale = scale;

        // The mass never drops below 1 when shrinking.
        _swordJoint.attachedRigidbody.mass = Mathf.Max(_swordJoint.attachedRigidbody.mass - _swordMassIncrement, 1);

        PlayerController.Instance._playerActor.AddBaseAtk(-1);

        UpdateSwordState();
    }

    public void UpdateSwordState()
    {
        _swordSpriteRenderer.transform.localPosition = new Vector3(0, _length * (isLastForm ? _lastFormGraphicShift : _graphicShiftIncrement), 0);
        _swordSpriteRenderer.sprite = _swordSprites[Mathf.Clamp(_length, 0, _swordSprites.Length - 1)];

        // The joint and its body share a transform, so half of the end point in local space puts
        // the centre of mass midway along the blade.
        _swordJoint.attachedRigidbody.centerOfMass = _swordJoint.transform.InverseTransformPoint(_end.position) * 0.5f;
    }

    public void SetMotorSpeed(float speed)
    {
        // Zero turns the motor off; a non-zero speed sets the motor and turns it back on.
        if (speed == 0)
        {
            _swordJoint.useMotor = false;
            return;
        }

        // JointMotor2D is a struct, so it is changed on a copy and then assigned back.
        var motor = _swordJoint.motor;
        motor.motorSpeed = speed;
        // Torque follows speed: -200 gives 100.
        motor.maxMotorTorque = Mathf.Abs(speed) * 0.5f;
        _swordJoint.motor = motor;
        _swordJoint.useMotor = true;
    }

    protected void OnCollisionEnter2D(Collision2D collision)
    {
        _scrapParticles.transform.position = collision.contacts[0].point;
        var emission = _scrapParticles.emission;
        emission.enabled = true;
        _scrapParticles.Emit(10);

        // The sound plays only when no contact has happened in the last _hitSFXDelay seconds; each
        // contact resets the timer.
        if (_hitSFXTimer <= 0)
        {
            AudioManager.Instance.PlayOneShot(_hitSfx, _hitVolume);
        }

        _hitSFXTimer = _hitSFXDelay;
    }

    protected void OnCollisionStay2D(Collision2D collision)
    {
        _scrapParticles.transform.position = collision.contacts[0].point;

        // Resetting here keeps a continuous scrape from replaying the sound until contact has
        // ended for the full delay.
        _hitSFXTimer = _hitSFXDelay;
    }

    protected void OnCollisionExit2D(Collision2D collision)
    {
        var emission = _scrapParticles.emission;
        emission.enabled = false;
    }
}
