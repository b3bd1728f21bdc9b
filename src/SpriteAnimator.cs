/*
 * Plays SpriteAnimData frame sequences on a SpriteRenderer, looked up by the hashed id of their
 * names. Each Update it can first pick an idle, move or fall animation from the grounded flag and
 * the speed passed to SetMoveSpeed. It then advances the active animation by at most one frame,
 * following the loop and exit rules.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimator : MonoBehaviour
{
	public SpriteRenderer _renderer;
	public SpriteAnimData[] _animations;
	public string _defaultAnim = "Idle";
	
	//move
	public bool _isGrounded;
	public bool _handleMovement = true;
	public float _moveThreshold = 0.01f;
	public SpriteAnimData _idleAnim;
	public SpriteAnimData _moveAnim;
	public SpriteAnimData _fallAnim;

	protected float _moveSpeed;

	protected Dictionary<int, SpriteAnimData> _animMap = new Dictionary<int, SpriteAnimData>();

	protected SpriteAnimData _activeAnim;
	protected float _animTimer;
	protected int _currFrameIndex;

	protected void Awake()
	{
		if (_renderer == null)
		{
			_renderer = GetComponentInChildren<SpriteRenderer>();
		}
		for (int i = 0; i < _animations.Length; i++)
		{
			_animMap.Add(_animations[i]._id, _animations[i]);
		}
		Play(_defaultAnim);
	}

	public void Play(string name, bool force = false)
	{
		Play(Animator.StringToHash(name), force);
	}

	public void Play(int id, bool force = false)
	{
		Play(GetAnimData(id), force);
	}

	public void Play(SpriteAnimData data, bool force = false)
	{
		if (data == null)
		{
			return;
		}
		// Unless forced, a blocking animation cannot be interrupted and the animation already
		// running is not restarted.
		if (!force && _activeAnim != null && _activeAnim._blocks)
		{
			return;
		}
		if (!force && _activeAnim == data)
		{
			return;
		}
		if (data._frames.Length == 0)
		{
			Debug.LogWarningFormat("ANIM: No frames in: {0}", data.name);
			return;
		}
		_activeAnim = data;
		_activeAnim.Init();
		_animTimer = 0;
		_currFrameIndex = 0;
		_renderer.sprite = _activeAnim._frames[_currFrameIndex];
	}

	public SpriteAnimData GetAnimData(int id)
	{
		SpriteAnimData data = null;
		_animMap.TryGetValue(id, out data);
		return data;
	}

	protected void Update()
	{
		if (_handleMovement)
		{
			HandleMovementAnim();
		}

		if (_activeAnim == null)
		{
			return;
		}
		float timeDelta = Time.deltaTime;
		if (_handleMovement && _activeAnim == _moveAnim)
		{
			// The move animation plays faster or slower in proportion to the move speed.
			timeDelta *= _moveSpeed;
		}
		_animTimer += timeDelta;

		float frameTime = _activeAnim.GetFrameTime(_currFrameIndex);
		if (_animTimer > frameTime)
		{
			_animTimer -= frameTime;
			_currFrameIndex++;

			if (_currFrameIndex >= _activeAnim._frames.Length)
			{
				if (_activeAnim._loops)
				{
					_currFrameIndex = 0;
				}
				// At the end, an exit animation takes over even if this one loops. With no exit, a
				// non-looping animation clears _activeAnim and leaves its last frame shown, which
				// lets the movement animations replace it.
				if (_activeAnim._exitData != null)
				{
					Play(_activeAnim._exitData, true);
				}
				else if (!_activeAnim._loops)
				{
					_activeAnim = null;
					return;
				}
			}
			_renderer.sprite = _activeAnim._frames[_currFrameIndex];
		}
	}

	public void SetMoveSpeed(float speed)
	{
		_moveSpeed = speed;
	}

	public void HandleMovementAnim()
	{
		// Falling takes priority, then moving when the speed is at least _moveThreshold, then
		// idle.
		if (!_isGrounded && _fallAnim != null)
		{
			Play(_fallAnim);
		}
		else if (_moveSpeed >= _moveThreshold)
		{
			Play(_moveAnim);
		}
		else
		{
			Play(_idleAnim);
		}
	}
}
