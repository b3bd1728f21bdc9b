/*
 * Fires a pooled projectile when used and pushes its owner back the opposite way as recoil. The
 * shot is aimed at the attack target's collider centre when the target has a rigid body, and along
 * transform.forward otherwise.
 */
using UnityEngine;

public class BaseProjectileLauncher : BaseWeapon
{
	public float _fireForce = 10;
	public GameObject _projectilePrefab;

	public override void Use()
	{
		if (_signalParticles != null)
			_signalParticles.gameObject.SetActive(false);

		Vector3 dir = transform.forward;

		if (_attackTarget != null && _attackTarget._rigidBody != null)
			dir = Vector3.Normalize(_attackTarget._collider.bounds.center - transform.position);

		LaunchProjectile(_projectilePrefab, dir * _fireForce, transform.position, true);
		GameplayUtils.Push(_owner, -dir, _attackImpulseForce, _attackUpImpulseForce, true, true);
	}
}
