/*
 * Runs an enemy actor through an Idle, Wander, Chase and Attack state machine, deciding
 * transitions from the player singleton's position. Update calls one per-state method, and
 * SetState is where a new state's timer, speed multiplier and weapon signal are set. Idle and
 * Wander alternate on random timers until DetectPlayer switches to Chase. Chase backs away, closes
 * in or starts an Attack, and Attack waits out the tell, strikes, stuns the actor and returns to
 * Chase. Ledge, obstacle and sight checks are 2D ray and circle casts against
 * LayerUtils.DEFAULT_MASK.
 */
using UnityEngine;

public class BaseEnemyController : MonoBehaviour
{
	public enum EncounterBehavior
	{
		Ignore,
		Attack,
		Flee
	}

	public enum EnemyState
	{
		Idle,
		Wander,
		Chase,
		Attack
	}

	public BaseEnemyActor _enemyActor;

	public EncounterBehavior _behavior = EncounterBehavior.Attack;
	public bool _avoidLedges = true;
	public bool _allowJumping = true;

	public float _minDetectionRange = 5;
	public float _maxDetectionRange = 10;
	public float _minIdleTime = 0.5f;
	public float _maxIdleTime = 2;
	public float _minWanderTime = 0.5f;
	public float _maxWanderTime = 3;

	public float _minAttackRange = 2;
	public float _maxAttackRange = 3;
	public float _minBackawayTime = 0.25f;
	public float _maxBackawayTime = 0.5f;
	public float _attackTellTime = 1f;
	public float _minAttackDelay = 2;
	public float _maxAttackDelay = 4;
	public float _postAttackStun = 0.25f;

	public EnemyState _state;

	/// <summary>
	/// Squared copies of the ranges, set in Awake, so range checks can compare against sqrMagnitude
	/// without a square root. For example, a detection range of 5 is stored as 25. Changing the
	/// public ranges after Awake does not update these.
	/// </summary>
	protected float _sqrMinDetectionRange;
	protected float _sqrMaxDetectionRange;
	protected float _sqrMinAttackRange;
	protected float _sqrMaxAttackRange;

	/// <summary>
	/// _timer counts down the current state's idle, wander, tell or backaway time.
	/// _attackDelayTimer is the post-attack cooldown that keeps Chase from entering Attack while it
	/// is positive.
	/// </summary>
	protected float _timer;
	protected float _wanderDir;
	protected float _attackDelayTimer;

	protected virtual void Awake()
	{
		//cache values
		_sqrMinDetectionRange = _minDetectionRange * _minDetectionRange;
		_sqrMaxDetectionRange = _maxDetectionRange * _maxDetectionRange;
		_sqrMinAttackRange = _minAttackRange * _minAttackRange;
		_sqrMaxAttackRange = _maxAttackRange * _maxAttackRange;
	}

	protected virtual void Start()
	{
		if (_enemyActor == null)
		{
			_enemyActor = GetComponentInChildren<BaseEnemyActor>();
		}
		SetState(_state);
	}

	protected virtual void Update()
	{
		// Nothing runs while the actor is dead or stunned, so the attack cooldown is also frozen
		// during the post-attack stun.
		if (!_enemyActor._isAlive || _enemyActor._isStunned)
		{
			return;
		}

		if (_attackDelayTimer > 0)
		{
			_attackDelayTimer -= Time.deltaTime;
		}

		switch (_state)
		{
			case EnemyState.Idle:
				UpdateIdle();
				break;
			case EnemyState.Wander:
				UpdateWander();
				break;
			case EnemyState.Chase:
				UpdateChase();
				break;
			case EnemyState.Attack:
				UpdateAttack();
				break;
		}
	}

	public virtual void SetState(EnemyState state)
	{
		_state = state;
		switch (_state)
		{
			case EnemyState.Idle:
				_enemyActor._weapon?.StopSignal();
				_timer = UnityEngine.Random.Range(_minIdleTime, _maxIdleTime);
				_enemyActor.Move(0);
				break;
			case EnemyState.Wander:
				_timer = UnityEngine.Random.Range(_minWanderTime, _maxWanderTime);
				_enemyActor.Move((UnityEngine.Random.value > 0.5f) ? -1 : 1);
				_enemyActor._maxSpeedMultiplier = 0.5f;
				break;
			case EnemyState.Chase:
				_timer = 0;
				_enemyActor._maxSpeedMultiplier = 1;
				break;
			case EnemyState.Attack:
				_timer = _attackTellTime;
				_enemyActor._maxSpeedMultiplier = 0.1f;
				_enemyActor._weapon?.Signal();
				break;
		}
	}

	protected virtual void UpdateIdle()
	{
		_timer -= Time.deltaTime;
		if (_timer <= 0)
		{
			SetState(EnemyState.Wander);
		}
		DetectPlayer();
	}

	protected virtual void UpdateWander()
	{
		// Ledge check: a ray starts at the collider's front edge, raised by half the half-height
		// (a quarter of the collider height), and reaches 0.15 below the actor's position. If it
		// hits nothing, the actor turns back.
		if (_avoidLedges && _enemyActor._isGrounded)
		{
			Bounds bounds = _enemyActor._collider.bounds;
			float halfHeight = bounds.extents.y * 0.5f;
			Vector3 startPos = _enemyActor.transform.position + _enemyActor.transform.right * _enemyActor._facingDir * bounds.extents.x;
			startPos += Vector3.up * halfHeight;
			RaycastHit2D hit = Physics2D.Raycast(startPos, Vector3.down, halfHeight + 0.15f, LayerUtils.DEFAULT_MASK);
			if(hit.collider == null)
			{
				_enemyActor.Move(-_enemyActor._facingDir);
				Debug.DrawRay(startPos, Vector3.down * (halfHeight + 0.15f), Color.red);
			}
			else
			{
				Debug.DrawRay(startPos, Vector3.down * (halfHeight + 0.15f), Color.green);

			}
		}
		DetectJump(_enemyActor._facingDir);
		// Detection runs before the timer, so a switch to Chase returns before the timer can
		// switch the state back to Idle.
		if(DetectPlayer())
		{
			return;
		}
		_timer -= Time.deltaTime;
		if (_timer <= 0)
		{
			SetState(EnemyState.Idle);
		}
	}

	protected virtual bool DetectPlayer()
	{
		if (PlayerController.Instance == null)
		{
			return false;
		}
		// Entry uses the shorter min detection range, while Chase only gives up beyond the max
		// detection range, so the gap between them acts as hysteresis. Encounter behaviors other
		// than Attack never chase.
		if (PlayerInRange(_sqrMinDetectionRange) && CanSeePlayer())
		{
			if (_behavior == EncounterBehavior.Attack)
			{
				SetState(EnemyState.Chase);
				return true;
			}
		}
		return false;
	}

	protected virtual void UpdateChase()
	{
		if (PlayerController.Instance == null)
		{
			SetState(EnemyState.Idle);
			return;
		}
		if (PlayerInRange(_sqrMaxDetectionRange))
		{
			//check facing
			BaseActor target = PlayerController.Instance._playerActor;
			Vector3 toTarget = target.transform.position - transform.position;
			toTarget.y = 0;
			toTarget.Normalize();
			// Sign of the flattened direction to the player along the enemy's right axis. It is 1
			// when the player is to the right and -1 otherwise, including when the player is
			// directly above.
			float facingDir = Vector3.Dot(transform.right, toTarget) > 0 ? 1 : -1;

			if (_attackDelayTimer > 0 || !PlayerInRange(_sqrMaxAttackRange))
			{
				//if player is within min attack range, start backing up
				if (_timer <= 0 && PlayerInRange(_sqrMinAttackRange))
				{
					// Backaway only starts inside the min attack range when none is running. For
					// that random time the enemy retreats at half speed, and afterwards it charges
					// at full speed.
					_timer = UnityEngine.Random.Range(_minBackawayTime, _maxBackawayTime);
				}
				if (_timer > 0)
				{
					_timer -= Time.deltaTime;
					_enemyActor._maxSpeedMultiplier = 0.5f;
					_enemyActor.Move(-facingDir);
				}
				else
				{
					_enemyActor._maxSpeedMultiplier = 1;
					_enemyActor.Move(facingDir);
				}
				
			}
			else if (PlayerInRange(_sqrMaxAttackRange))
			{
				SetState(EnemyState.Attack);
				return;
			}
			_enemyActor.Face(facingDir);

			DetectJump(facingDir, target);
		}
		else
		{
			SetState(EnemyState.Idle);
		}
	}

	protected virtual void UpdateAttack()
	{
		if (PlayerController.Instance != null)
		{
			//face
			BaseActor target = PlayerController.Instance._playerActor;
			Vector3 toTarget = target.transform.position - transform.position;
			toTarget.y = 0;
			toTarget.Normalize();
			float facingDir = Vector3.Dot(transform.right, toTarget) > 0 ? 1 : -1;

			_enemyActor.Face(facingDir);
			_enemyActor.Move(facingDir);
			DetectJump(facingDir, target);
		}

		//on tell end, attack, pause, and then chase
		_timer -= Time.deltaTime;
		if (_timer <= 0)
		{
			// The stun makes Update skip the next _postAttackStun seconds. SetState(Chase) then
			// resets _timer to 0, so no tell time carries over as backaway.
			_enemyActor.Attack();
			_enemyActor.Stun(_postAttackStun);
			_attackDelayTimer = UnityEngine.Random.Range(_minAttackDelay, _maxAttackDelay);
			SetState(EnemyState.Chase);
		}
	}

	protected virtual void DetectJump(float dir, BaseActor target = null)
	{
		if (!_allowJumping || !_enemyActor._isGrounded)
		{
			return;
		}
		Bounds bounds = _enemyActor._collider.bounds;
		Vector3 castDir = _enemyActor.transform.right * dir;
		float castRadius = Mathf.Min(bounds.extents.x, bounds.extents.y);
		// Forward obstacle probe: a circle with the smaller collider extent as its radius, cast
		// along dir for extents.x plus 0.15. Any hit makes the actor jump.
		RaycastHit2D forwardDetect = Physics2D.CircleCast(bounds.center + _enemyActor.transform.forward * _enemyActor._facingDir * bounds.extents.x, castRadius, castDir, bounds.extents.x + 0.15f, LayerUtils.DEFAULT_MASK);
		if (forwardDetect.collider != null)
		{
			_enemyActor.Jump();
		}
		// When a target is given and sight is blocked, the enemy jumps if the target's center is
		// above its own collider top, and drops down if it is below the bottom.
		if (target != null && !CanSeePlayer())
		{
			if (target._collider.bounds.center.y > bounds.max.y)
			{
				_enemyActor.Jump();
			}
			else if (target._collider.bounds.center.y < bounds.min.y)
			{
				_enemyActor.DropDown();
			}
		}
	}

	/// <summary>
	/// Compares the squared distance to the player with sqrDist. With flatten, height is ignored: a
	/// player 4 right and 4 up gives 16, inside a squared range of 25, while unflattened gives 32
	/// and fails. Returns false when the player has no actor.
	/// </summary>
	protected bool PlayerInRange(float sqrDist, bool flatten = true)
	{
		if (PlayerController.Instance._playerActor == null)
		{
			return false;
		}
		Vector2 vecDiff = PlayerController.Instance._playerActor.transform.position - transform.position;
		if (flatten)
		{
			vecDiff.y = 0;
		}
		return vecDiff.sqrMagnitude <= sqrDist;
	}

	/// <summary>
	/// True when a circle cast toward the player's collider center hits nothing on the default mask
	/// within _maxAttackRange. A player farther away than that counts as seen if that first stretch
	/// is clear.
	/// </summary>
	public bool CanSeePlayer()
	{
		if (PlayerController.Instance._playerActor == null)
		{
			return false;
		}
		Bounds bounds = _enemyActor._collider.bounds;
		float castRadius = Mathf.Min(bounds.extents.x, bounds.extents.y);
		Vector3 targetPos = PlayerController.Instance._playerActor._collider.bounds.center;
		Vector3 dirToTarget = targetPos - bounds.center;
		dirToTarget.Normalize();

		//forward cast
		RaycastHit2D forwardDetect = Physics2D.CircleCast(bounds.center + _enemyActor.transform.forward * _enemyActor._facingDir * bounds.extents.x, castRadius, dirToTarget, _maxAttackRange, LayerUtils.DEFAULT_MASK);
		return forwardDetect.collider == null;
	}
}
