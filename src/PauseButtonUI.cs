/*
 * The one PauseButtonUI. Toggle flips the pause flag and sets the time scale to 0 or 1; at 0,
 * fixed steps stop and Time.time stays the same.
 */
using UnityEngine;

public class PauseButtonUI : MonoBehaviour
{
    public static PauseButtonUI Instance { get; protected set; }

    public bool _isPaused;

    protected void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void Toggle()
    {
        _isPaused = !_isPaused;
        Time.timeScale = _isPaused ? 0 : 1;
    }
}
