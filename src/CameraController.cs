/*
 * Singleton that moves its own transform toward a follow target each LateUpdate, with an optional
 * look-ahead and a bounds clamp. It shakes a child camera transform by offsetting its local
 * position from the one recorded in Awake. Predictive follow and shake can be toggled, and both
 * settings are kept in PlayerPrefs as 1 or 0, defaulting to 1.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	public static CameraController Instance { get; protected set; }

	public static string CAM_PREDICTIVE_KEY = "CamPredictive";
	public static string CAM_SHAKE_KEY = "CamShake";

	public BaseActor _followTarget;
	public float _followRate = 3;
	public float _maxLookAhead = 5;
	public float _lookAheadLerpRate = 3;
	public float _lookAheadoffset;
	/// <summary>
	/// Current look-ahead distance, eased toward _lookAheadoffset clamped to plus or minus
	/// _maxLookAhead.
	/// </summary>
	protected float _lookAhead;

	public Transform _cam;
	public float _shakeDuration;
	public float _shakeDecay = 1;
	public float _shakeIntensity;
	public bool _isDynamic = true;
	public bool _canCameraShake = true;

	protected Vector3 _origin;

	public Transform _minBounds;
	public Transform _maxBounds;
	public Vector3 _minBoundsOffset = new Vector3(0, -1, 0);

	protected void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		if(_cam == null)
		{
			_cam = Camera.main.transform;
		}
		_origin = _cam.localPosition;
	}

	protected void Start()
	{
		//load settings
		RestoreCameraSettings();
	}

	/// <summary>
	/// Overlapping shakes merge: the longer duration wins, and so does the stronger intensity
	/// unless forceIntensity is set. A zero duration only raises the intensity of a shake already
	/// running.
	/// </summary>
	public void Shake(float duration = 0, float intensity = 0.25f, bool forceIntensity = false)
	{
		if(!_canCameraShake)
		{
			return;
		}
		_shakeDuration = Mathf.Max(_shakeDuration, duration);
		if(forceIntensity)
		{
			_shakeIntensity = intensity;
		}
		else
		{
			_shakeIntensity = Mathf.Max(_shakeIntensity, intensity);
		}
	}

	public void SnapToTarget()
	{
		if(_followTarget != null)
		{
			transform.position = CalculateFollowPos(1);
		}
	}

	/// <summary>
	/// With dynamic follow, t is the lerp fraction from the current position toward the target,
	/// offset along its facing by _lookAhead; t of 1 lands exactly there. Without dynamic follow,
	/// the result is the target position and t is unused. Either way the result is clamped between
	/// the bounds, with the lower bound shifted by _minBoundsOffset.
	/// </summary>
	public Vector3 CalculateFollowPos(float t)
	{
		Vector3 desiredPos = _followTarget.transform.position;
		if (_isDynamic)
		{
			desiredPos = Vector3.Lerp(transform.position, _followTarget.transform.position + _followTarget.transform.right * _followTarget._facingDir * _lookAhead, t);
		}
		if (_minBounds != null && _maxBounds != null)
		{
			desiredPos = MathUtils.ClampVector(desiredPos, _minBounds.position + _minBoundsOffset, _maxBounds.position);
		}
		return desiredPos;
	}

	protected void LateUpdate()
	{
		//calculate follow pos
		if (_followTarget != null)
		{
			_lookAhead = Mathf.Lerp(_lookAhead, Mathf.Clamp(_lookAheadoffset, -_maxLookAhead, _maxLookAhead), Time.deltaTime * _lookAheadLerpRate);
			transform.position = CalculateFollowPos(Time.deltaTime * _followRate);
		}

		//apply shake, if any
		Vector3 shakeOffset = _origin;
		if (_shakeDuration > 0)
		{
			_shakeDuration -= Time.deltaTime;
			// Intensity decays only on the frame the countdown crosses zero. Later frames skip
			// this block, so the camera returns to _origin. Intensities of 0.1 or less add no
			// offset.
			if(_shakeDuration <= 0)
			{
				_shakeIntensity = Mathf.Lerp(_shakeIntensity, 0, Time.deltaTime * _shakeDecay);
			}
			if (_shakeIntensity > 0.1f)
			{
				Vector2 shakePos = UnityEngine.Random.insideUnitCircle * _shakeIntensity;
				shakeOffset.x += shakePos.x;
				shakeOffset.y += shakePos.y;
			}
		}

		//apply shake position to cam
		_cam.localPosition = shakeOffset;
	}

	public void RestoreCameraSettings()
	{
		_isDynamic = PlayerPrefs.GetInt(CAM_PREDICTIVE_KEY, 1) == 1;
		_canCameraShake = PlayerPrefs.GetInt(CAM_SHAKE_KEY, 1) == 1;
	}

	public void SetIsDynamic(bool b)
	{
		_isDynamic = b;
		PlayerPrefs.SetInt(CAM_PREDICTIVE_KEY, _isDynamic ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void SetCanShake(bool b)
	{
		_canCameraShake = b;
		PlayerPrefs.SetInt(CAM_SHAKE_KEY, _canCameraShake ? 1 : 0);
		PlayerPrefs.Save();
	}
}
