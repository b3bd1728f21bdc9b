/*
 * Keeps one scene instance that emits bursts from shared particle systems by moving a system to
 * the point and calling Emit. Hit bursts choose the player or enemy system from a flag.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
	#region Data and Properties
	public static ParticleManager Instance { get; protected set; }

	public ParticleSystem _playerHitParticles, _enemyHitParticles;
	public ParticleSystem _deathParticles, _healParticles;
	#endregion

	#region Startup
	protected void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
	}
	#endregion

	#region Functions
	public void EmitHitParticles(bool isPlayer, Vector3 pos, int count = 10)
	{
		// BaseWeapon passes true when the weapon's owner is the player actor, so the player system
		// shows hits the player deals.
		EmitParticles(isPlayer ? _playerHitParticles : _enemyHitParticles, pos, count);
	}

	public void EmitDeathParticles(Vector3 pos, int count = 10)
	{
		EmitParticles(_deathParticles, pos, count);
	}

	public void EmitHealParticles(Vector3 pos, int count = 10)
	{
		EmitParticles(_healParticles, pos, count);
	}

	public void EmitParticles(ParticleSystem particles, Vector3 pos, int count = 30)
	{
		// One system serves every caller, so each call moves it before emitting.
		particles.transform.position = pos;
		particles.Emit(count);
	}
	#endregion
}
