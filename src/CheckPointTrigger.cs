/*
 * Tracks one active checkpoint in a static field. Entering the trigger, or starting on a start
 * checkpoint, stores this position as the player's checkpoint, deactivates the previous checkpoint
 * and turns on its particles. A start checkpoint skips the sound the first time it is activated.
 */
using UnityEngine;

public class CheckPointTrigger : MonoBehaviour
{
    public static CheckPointTrigger s_activeCheckPoint;

    public bool _isStart;
    public bool _debug;
    public ParticleSystem _particleSystem;
    public AudioClip[] _sfx;
    public float _sfxVolume = 1.0f;

    public bool _startSfxSkipComplete;

    protected void Start()
    {
        if (_debug)
        {
            PlayerController.Instance._respawnPos = transform.position;
        }

        if (_isStart)
        {
            Activate();
        }
    }

    protected void OnDestroy()
    {
        // Clears the static reference so it does not point at a destroyed checkpoint.
        if (s_activeCheckPoint == this) s_activeCheckPoint = null;
    }

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        Activate();
    }

    public void Activate()
    {
        if (s_activeCheckPoint == this) return;

        PlayerController.Instance._checkPointPos = transform.position;

        // Only the first start activation is silent; any later one plays the sound.
        if (_isStart && !_startSfxSkipComplete)
        {
            _startSfxSkipComplete = true;
        }
        else
        {
            AudioManager.Instance.PlayOneShot(_sfx, _sfxVolume);
        }

        if (s_activeCheckPoint != null)
        {
            s_activeCheckPoint.Deactivate();
        }

        s_activeCheckPoint = this;

        var emission = _particleSystem.emission;
        emission.enabled = true;
        _particleSystem.Emit(4);
    }

    public void Deactivate()
    {
        var emission = _particleSystem.emission;
        emission.enabled = false;
    }
}
