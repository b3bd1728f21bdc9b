/*
 * Singleton that turns keyboard, mouse or on-screen button input into movement for the player
 * actor and motor torque for the sword. It also keeps the player's abilities, potions, money and
 * interaction target. A death event calls Respawn on the actor, and a respawn event revives the
 * actor and teleports it to _respawnPos. The first Update waits for StageManager, sizes the sword
 * to the active stage and places the player. Key bindings persist in PlayerPrefs, and returns to a
 * checkpoint run inside a Fader crossfade.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
	public static PlayerController Instance { get; protected set; }

	public const string X_AXIS = "Horizontal";
	public static string MOVE_LEFT_KEY = "MoveLeft";
	public static string MOVE_RIGHT_KEY = "MoveRight";
	public static string SWORD_LEFT_KEY = "SwordLeft";
	public static string SWORD_RIGHT_KEY = "SwordRight";
	public static string CHECKPOINT_KEY = "Checkpoint";
	public static string FULL_RESET_KEY = "FullReset";

	public Camera _camera;
	public Vector3 _respawnPos;
	/// <summary>
	/// Position used by ReturnToCheckPoint; RespawnPlayer resets it to _respawnPos.
	/// </summary>
	public Vector3 _checkPointPos;

	public PlayerActor _playerActor;
	public Sword _sword;
	public float _swordTorque = 500;
	public bool _allowControl = true;
	public bool _canJump;
	public HashSet<AbilityId> _unlockedAbilities = new HashSet<AbilityId>();
	public int _maxPotions;
	public int _potionsCount;
	public int _money = 100;
	public IInteractable _interactionTarget;
	public AreaEntryPoint _spawnPoint;

	public KeyCode _moveLeftKey = KeyCode.A;
	public KeyCode _moveRightKey = KeyCode.D;
	public KeyCode _swordLeftKey = KeyCode.LeftArrow;
	public KeyCode _swordRightKey = KeyCode.RightArrow;
	public KeyCode _checkPointKey = KeyCode.R;
	public KeyCode _fullResetKey = KeyCode.Alpha0;

	/// <summary>
	/// While positive, Update counts it down instead of reading controls.
	/// </summary>
	protected float _inputBlockTimer;
	protected float _lookAhead;
	protected bool _firstUpdate = true;

	protected bool _isReturningToCheckpoint;

	protected void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		EventManager.onPlayerDeath.Register(OnPlayerDeath);
		EventManager.RespawnPlayer.Register(OnRespawnPlayer);
	}

	protected void OnDestroy()
	{
		EventManager.onPlayerDeath.Unregister(OnPlayerDeath);
		EventManager.RespawnPlayer.Unregister(OnRespawnPlayer);
	}

	protected void OnPlayerDeath() => _playerActor.Respawn();

	protected void OnRespawnPlayer(int entryPointId)
	{
		_playerActor.TriggerRevive();
		RespawnPlayer();
	}

	protected void Start()
	{
		RestoreKeyMapping();
	}

	protected void Update()
	{
		// FirstUpdate is retried every frame until StageManager exists.
		if (_firstUpdate)
		{
			FirstUpdate();
		}
		// Escape is checked before the pause test so that it can also unpause.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PauseButtonUI.Instance.Toggle();
		}
		if (PauseButtonUI.Instance._isPaused)
		{
			return;
		}

		//apply motors and forces
		if (Application.isEditor)
		{
			UpdateDebugControls();
		}
		if(_inputBlockTimer > 0)
		{
			_inputBlockTimer -= Time.deltaTime;
		}
		else if (_playerActor._isAlive)
		{
			UpdateControls();
		}
	}

	protected void FirstUpdate()
	{
		if(StageManager.Instance == null)
		{
			return;
		}
		_firstUpdate = false;

		//set sword length based upon active stage
		for (int i = 0; i < StageManager.Instance._activeStage; i++)
		{
			// Grow runs once per stage index, so at stage 2 the sword grows twice.
			_sword.Grow();
		}
		_sword.UpdateSwordState();


		//respawn player based on respawn pos
		RespawnPlayer();
	}

	protected void UpdateDebugControls()
	{
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			Main.Instance.EndGame();
		}

		if (Input.GetKeyDown(KeyCode.Minus))
		{
			_sword.Shrink();
		}

		if (Input.GetKeyDown(KeyCode.Equals))
		{
			_sword.Grow();
		}

		if (Input.GetKeyDown(KeyCode.RightBracket))
		{
			StageManager.Instance.SetStage(StageManager.Instance._activeStage + 1);
		}

		if (Input.GetKeyDown(KeyCode.LeftBracket))
		{
			StageManager.Instance.SetStage(StageManager.Instance._activeStage - 1);
		}
	}
	
	protected void UpdateControls()
	{
		float moveDir = 0;

		if (Input.GetKeyDown(_fullResetKey))
		{
			GameplayUtils.RestartGame(true);
			return;
		}

		if(Input.GetKeyDown(_checkPointKey))
		{
			ReturnToCheckPoint();
		}

		if (_playerActor == null || Main.Instance._isLoading)
		{
			_playerActor.Move(moveDir);
			return;
		}
		if(!_playerActor._isAlive)
		{
			return;
		}

		//check x axis movement input
		if (_playerActor._isGrounded && _allowControl)
		{
			// Movement is read only while grounded and controllable; otherwise Move receives 0.
			// Pressing left and right together cancels to 0. On-screen buttons replace the keys
			// whenever the mobile controls are active.
			if (MobileControlsUI.Instance.gameObject.activeSelf)
			{
				if (MobileControlsUI.Instance._moveLeft.Pressed())
				{
					moveDir -= 1;
				}
				if (MobileControlsUI.Instance._moveRight.Pressed())
				{
					moveDir += 1;
				}
			}
			else
			{
				if (Input.GetKey(_moveLeftKey))
				{
					moveDir -= 1;
				}
				if (Input.GetKey(_moveRightKey))
				{
					moveDir += 1;
				}
			}
		}
		_playerActor.Move(moveDir);

		//check action axis
		float swordMotorForce = 0;
		if (_allowControl)
		{
			if (MobileControlsUI.Instance.gameObject.activeSelf)
			{
				if (MobileControlsUI.Instance._swordLeft.Pressed())
				{
					swordMotorForce -= _swordTorque;
				}
				if (MobileControlsUI.Instance._swordRight.Pressed())
				{
					swordMotorForce += _swordTorque;
				}
			}
			else
			{
				// The mouse buttons double as the sword keys: the left button adds -_swordTorque,
				// the right adds +_swordTorque, and both together give 0.
				if (Input.GetKey(_swordLeftKey) || Input.GetMouseButton(0))
				{
					swordMotorForce -= _swordTorque;
				}
				if (Input.GetKey(_swordRightKey) || Input.GetMouseButton(1))
				{
					swordMotorForce += _swordTorque;
				}
			}
		}
		_sword.SetMotorSpeed(swordMotorForce);
	}

	public void UnlockAbility(AbilityId id)
	{
		switch(id)
		{
			case AbilityId.DoubleJump:
				_playerActor._maxNumJumps = 2;
			break;
			case AbilityId.Glide:
				_playerActor._canGlide = true;
			break;
		}
		// The ability's effect is applied on every call, but the unlock event fires only the first
		// time, because HashSet.Add returns false for an id already present.
		if(_unlockedAbilities.Add(id))
		{
			EventManager.onPlayerAbilityUnlock.Dispatch(id);
		}
	}

	public void AddMaxPotions(int amount)
	{
		_maxPotions += amount;
		// AddPotions clamps to the new maximum, so this refills the potions: with max 3 and count
		// 1, the result is min(3, 4) = 3.
		AddPotions(_maxPotions);

		if(amount > 0)
		{
			EventManager.onPlayerMaxPotionsChanged.Dispatch(amount);
		}
	}

	public void AddPotions(int amount)
	{
		_potionsCount = Mathf.Min(_maxPotions, _potionsCount + amount);
		EventManager.onPlayerPotionsCountChanged.Dispatch(_potionsCount);
	}

	public void AddMoney(int amount)
	{
		_money = Mathf.Max(0, _money + amount);
		// The event carries the requested change, not the balance: with 30 money, AddMoney(-50)
		// leaves 0 and dispatches -50.
		EventManager.onPlayerMoneyChanged.Dispatch(amount);
	}

	public void SetInteractionTarget(IInteractable target)
	{
		if(_interactionTarget != null)
		{
			_interactionTarget.OnInteractionRangeExited();
		}
		// The old target gets its exit callback first, so setting the same target again exits and
		// re-enters it.
		_interactionTarget = target;
		if (_interactionTarget != null)
		{
			_interactionTarget.OnInteractionRangeEntered();
		}
	}

	public void RemoveInteractionTarget(IInteractable target)
	{
		// The exit callback runs even when target is not the current one; only the current target
		// is cleared.
		target.OnInteractionRangeExited();
		if(_interactionTarget == target)
		{
			_interactionTarget = null;
		}
	}

	public void RespawnPlayer()
	{
		// A non-start checkpoint is deactivated, and the checkpoint position falls back to the
		// respawn position.
		if(CheckPointTrigger.s_activeCheckPoint != null && !CheckPointTrigger.s_activeCheckPoint._isStart)
		{
			CheckPointTrigger.s_activeCheckPoint.Deactivate();
		}
		_checkPointPos = _respawnPos;
		TeleportPlayer(_respawnPos);
	}

	public void ReturnToCheckPoint()
	{
		if(StageManager.Instance._stageComplete || _isReturningToCheckpoint)
		{
			return;
		}
		// The flag blocks overlapping fades until the second callback clears it; the teleport runs
		// in the first callback.
		_isReturningToCheckpoint = true;
		Fader.Instance.CrossFade(0.33f, 0f, 0.33f, () =>
		{
			TeleportPlayer(_checkPointPos);
		}, 0, ()=> _isReturningToCheckpoint = false);
	}

	public void TeleportPlayer(Vector3 pos)
	{
		//handle instant 
		_playerActor._rigidBody.bodyType = RigidbodyType2D.Dynamic;
		_playerActor.transform.localScale = Vector3.one;

		//disable cam temporarily
		CameraController camCont = Main.Instance._camController;
		// The camera is disabled so its LateUpdate does not run during the move, then SnapToTarget
		// places it at the new position at once.
		camCont.enabled = false;
		_playerActor.transform.position = pos;
		camCont.SnapToTarget();
		camCont.enabled = true;
		_sword.transform.rotation = Quaternion.identity;
	}

	public void RestoreKeyMapping()
	{
		// Bindings are stored as integer KeyCode values, and the fallbacks match the field
		// defaults.
		_moveLeftKey = (KeyCode)PlayerPrefs.GetInt(MOVE_LEFT_KEY, (int)KeyCode.A);
		_moveRightKey = (KeyCode)PlayerPrefs.GetInt(MOVE_RIGHT_KEY, (int)KeyCode.D);
		_swordLeftKey = (KeyCode)PlayerPrefs.GetInt(SWORD_LEFT_KEY, (int)KeyCode.LeftArrow);
		_swordRightKey = (KeyCode)PlayerPrefs.GetInt(SWORD_RIGHT_KEY, (int)KeyCode.RightArrow);
		_checkPointKey = (KeyCode)PlayerPrefs.GetInt(CHECKPOINT_KEY, (int)KeyCode.R);
		_fullResetKey = (KeyCode)PlayerPrefs.GetInt(FULL_RESET_KEY, (int)KeyCode.Alpha0);
	}

	public void RestoreDefaultKeyMapping()
	{
		_moveLeftKey = KeyCode.A;
		_moveRightKey = KeyCode.D;
		_swordLeftKey = KeyCode.LeftArrow;
		_swordRightKey = KeyCode.RightArrow;
		_checkPointKey = KeyCode.R;
		_fullResetKey = KeyCode.Alpha0;
		SaveKeyMapping();
	}

	public void SaveKeyMapping()
	{
		PlayerPrefs.SetInt(MOVE_LEFT_KEY, (int)_moveLeftKey);
		PlayerPrefs.SetInt(MOVE_RIGHT_KEY, (int)_moveRightKey);
		PlayerPrefs.SetInt(SWORD_LEFT_KEY, (int)_swordLeftKey);
		PlayerPrefs.SetInt(SWORD_RIGHT_KEY, (int)_swordRightKey);
		PlayerPrefs.SetInt(CHECKPOINT_KEY, (int)_checkPointKey);
		PlayerPrefs.SetInt(FULL_RESET_KEY, (int)_fullResetKey);
		PlayerPrefs.Save();
	}
}
