/*
 * Handles the melee side of a usable weapon. Signal and StopSignal toggle a warning particle
 * object. Use pushes the owner along the model's right and opens a new attack by clearing the hit
 * set. Trigger contacts then pass through CanDamage and DealDamage, and can also deflect
 * projectiles. LaunchProjectile spawns pooled projectiles owned by the same actor.
 */
using System.Collections.Generic;

using UnityEngine;

public class BaseWeapon : BaseUsable
{
	[Header("Weapon")]
	public int _attackPower = 1;
	public float _attackImpulseForce = 5;	// Attack push force
	public float _attackUpImpulseForce = 5;	// Attack push Up force
	public float _ownerHitKnockback = 5;	// push force when you attempt to hit a non-hostile target
	public float _hitKnockback = 15;		// push force we deal to target when we hit them
	public float _hitUpKnockback = 5;		// push up force we deal to target when we hit them
	public float _deflectForce = 10;
	public BaseEntity _attackTarget;
	public bool _canDeflectProjectiles = false;

	[Header("Weapon Sfx")]
	public bool _allowMultiHit = false;
	public AudioClip[] _hitSfx;

	[Header("Signal Information")]
	public ParticleSystem _signalParticles;

	/// <summary>
	/// Holds actors already hit since the last Use, so one swing damages each actor at most once
	/// unless _allowMultiHit is set.
	/// </summary>
	protected HashSet<BaseActor> _hitsThisAttack = new HashSet<BaseActor>();

	public virtual void Signal()
    {
		if (_signalParticles != null)
			_signalParticles.gameObject.SetActive(true);
    }
	public virtual void StopSignal()
    {
		if (_signalParticles != null)
			_signalParticles.gameObject.SetActive(false);
	}

	public override void Use()
	{
		base.Use();
		StopSignal();
		GameplayUtils.Push(_owner, _model.transform.right, _attackImpulseForce, _attackUpImpulseForce, true, false);
		_hitsThisAttack.Clear();
	}

	protected virtual void OnTriggerEnter2D(Collider2D collision)
	{
		BaseWeapon collisionWeapon = collision.GetComponentInParent<BaseWeapon>();
		BaseActor hitActor = collision.GetComponentInParent<BaseActor>();
		if (CanDamage(collisionWeapon, hitActor))
			DealDamage(hitActor, collision);
		
		if (_canDeflectProjectiles)
        {
			BaseProjectile projectile = collision.GetComponentInParent<BaseProjectile>();
			if (projectile != null)
				projectile.Deflect(_owner, _deflectForce, gameObject.layer);
        }
	}

	public bool CanDamage(BaseWeapon hitWeapon, BaseActor hitActor)
	{
		// Damage needs a living owner and a target able to take damage. A collider on a weapon
		// that sits on a different object than the actor is ignored. At least one side must not be
		// an enemy, so enemies never hurt each other.
		if (_owner != null && _owner._isAlive && hitActor != null && hitActor.CanTakeDamage())
			if (hitWeapon == null ||  hitActor.gameObject == hitWeapon.gameObject)
				if (_owner is not BaseEnemyActor || hitActor is not BaseEnemyActor)		// Check if we are a non player target, then check we are not hitting another non player target
					return true;
		return false;
	}

	public virtual void DealDamage(BaseActor target, Collider2D collider)
	{
		// Dont damage self
		if (target == null || target == _owner || _hitsThisAttack.Contains(target) || target._isInvul)
			return;
		
		// The target is recorded before damage, so later contacts in the same attack fail the
		// check above.
		if (!_allowMultiHit)
			_hitsThisAttack.Add(target);

		ParticleManager.Instance.EmitHitParticles(_owner == PlayerController.Instance._playerActor, collider.ClosestPoint(transform.position));

		Vector3 dir = target.transform.position - transform.position;
		// The owner is knocked back away from the target.
		GameplayUtils.Push(_owner, -dir, _ownerHitKnockback, 0, true, false);

		// Damage is weapon power plus the owner's base attack, for example 1 + 2 = 3.
		int attackPower = _attackPower;
		if (_owner != null)
			attackPower += _owner._baseAtk;

		float hitForce = _hitKnockback;
		// WillDie is checked before TakeDamage applies the hit. A killing blow gets 1.5×
		// knockback, so 15 becomes 22.5.
		if (target.WillDie(attackPower))
			hitForce *= 1.5f;

		target.TakeDamage(attackPower, _owner, true);
		GameplayUtils.Push(target, dir, hitForce, _hitUpKnockback, true, true);
	}

	public virtual BaseProjectile LaunchProjectile(GameObject prefab, Vector3 force, Vector3 pos, bool changeLayer = false)
	{
		// The prefab must carry a BaseProjectile for this cast to succeed.
		BaseProjectile proj = EntityPool.Spawn(prefab, pos, transform.rotation, null) as BaseProjectile;
		proj.SetOwner(_owner);
		proj.Use();
		// With changeLayer set the projectile takes this weapon's layer; otherwise it keeps its
		// collider's layer.
		proj.LaunchTowards(force, changeLayer ? gameObject.layer : proj._collider.gameObject.layer);
		return proj;
	}
}
