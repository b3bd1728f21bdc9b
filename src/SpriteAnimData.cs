/*
 * Asset describing one sprite animation: its frames, a default time per frame with optional
 * per-frame overrides, loop and block flags, and an animation to switch to when it finishes.
 * GetFrameTime finds overrides only after Init has built the lookup map.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "SpriteAnimData", menuName = "Data/SpriteAnimData", order = 1)]
public class SpriteAnimData : ScriptableObject
{
	//name - used for generating Id
	//loops - will this anim loop when it finished
	public string _name;
	public int _id;
	public bool _loops;
	public bool _blocks;
	public float _timePerFrame = 0.2f;
	public Sprite[] _frames;
	public SpriteAnimData _exitData;

	protected bool _initialized;
	public SpriteFrameData[] _frameData;
	protected Dictionary<int, SpriteFrameData> _frameDataMap = new Dictionary<int, SpriteFrameData>();

	
	protected void OnValidate()
	{
		// The id is the Animator hash of _name, recomputed whenever the asset is validated in the
		// editor.
		_id = Animator.StringToHash(_name);
	}

	public void Init()
	{
		if (_initialized)
		{
			return;
		}
		_initialized = true;
		for (int i = 0; i < _frameData.Length; i++)
		{
			// Two entries with the same frame index make Dictionary.Add throw.
			_frameDataMap.Add(_frameData[i]._frameIndex, _frameData[i]);
		}
	}

	public float GetFrameTime(int frameIndex)
	{
		SpriteFrameData data = null;
		if (_frameDataMap.TryGetValue(frameIndex, out data))
		{
			if (data._timeOverride > 0)
			{
				return data._timeOverride;
			}
		}
		return _timePerFrame;
	}

	public float GetTotalAnimTime()
	{
		// Each override replaces one default frame time: 4 frames at 0.2 give 0.8, and one 0.5
		// override gives 0.8 - 0.2 + 0.5 = 1.1.
		float time = _frames.Length * _timePerFrame;
		foreach (SpriteFrameData sData in _frameData)
		{
			if (sData._timeOverride > 0)
			{
				time -= _timePerFrame;
				time += sData._timeOverride;
			}
		}
		return time;
	}
}

[Serializable]
public class SpriteFrameData
{
	public int _frameIndex;
	public float _timeOverride;
}
