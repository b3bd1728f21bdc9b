/*
 * A weapon that lives for a limited time. Revive starts its lifetime, Kill hides it, and it
 * destroys itself when the scene changes. Launching sets its layer and velocity. Hitting any
 * target other than its owner kills it. If it can be deflected, it swaps to the deflected material
 * and flies back toward its previous owner, with the deflector as its new owner.
 */
using UnityEngine;

public class BaseProjectile : BaseWeapon
{
    public float _lifeTime = 5;
    public bool _canBeDeflected;
    public TrailRenderer _trail;
    public Material _defaultMaterial;
    public Material _deflectedMaterial;
    public Renderer _renderer;

    protected float _lifeTimer;

    protected override void Awake()
    {
        base.Awake();
        EventManager.onSceneChanged.Register(OnSceneChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.onSceneChanged.Unregister(OnSceneChanged);
    }

    protected void OnSceneChanged()
    {
        Destroy(gameObject);
    }

    protected override void Init()
    {
        base.Init();

        if (_trail == null)
        {
            _trail = GetComponentInChildren<TrailRenderer>();
        }
    }

    protected override void ControlledUpdate()
    {
        base.ControlledUpdate();

        // The timer counts only while the projectile is alive and updated; with _lifeTime 0 it
        // never starts, so the projectile never times out.
        if (_lifeTimer > 0)
        {
            _lifeTimer -= Time.deltaTime;

            if (_lifeTimer <= 0)
            {
                TriggerKill();
            }
        }
    }

    public override void Use()
    {
        base.Use();

        // Use restores the default materials, undoing the look set by an earlier Deflect.
        if (_renderer != null)
        {
            _renderer.material = _defaultMaterial;
        }

        if (_trail != null)
        {
            _trail.material = _defaultMaterial;
        }
    }

    public override void DealDamage(BaseActor target, Collider2D collider)
    {
        base.DealDamage(target, collider);

        // The owner is excluded, so a projectile overlapping its shooter is not consumed.
        if (target != _owner)
        {
            TriggerKill();
        }
    }

    public virtual void LaunchTowards(Vector3 force, int layer = 0)
    {
        _collider.gameObject.layer = layer;
        // Clearing the trail keeps a streak from being drawn from where it last was.
        _trail?.Clear();

        if (_rigidBody != null)
        {
            // The force is set directly as velocity and is not added as an impulse.
            _rigidBody.velocity = force;
        }
    }

    public virtual void Deflect(BaseActor deflector, float force, int layer)
    {
        if (!_canBeDeflected) return;

        if (_renderer != null)
        {
            _renderer.material = _deflectedMaterial;
        }

        if (_trail != null)
        {
            _trail.material = _deflectedMaterial;
        }

        // The direction is taken before SetOwner replaces _owner. Owner at (0,0), projectile at
        // (3,4), force 10: direction (-0.6,-0.8), velocity (-6,-8).
        Vector3 targetDir = _owner.transform.position - transform.position;
        targetDir.Normalize();

        SetOwner(deflector);
        LaunchTowards(targetDir * force, layer);
    }

    protected override void Revive()
    {
        base.Revive();
        Show();
        _lifeTimer = _lifeTime;
    }

    protected override void Kill()
    {
        base.Kill();
        _lifeTimer = 0;
        Hide();
    }
}
