/*
 * The one Main; any later copy destroys itself. Each Update, FixedUpdate and LateUpdate passes the
 * matching call to every registered entity that is active in the hierarchy. Start announces the
 * game start and plays its music, and EndGame completes the stage.
 */
using UnityEngine;

/// <summary>
/// Drives the scene: active entities get their controlled updates from here.
/// </summary>
public class Main : MonoBehaviour
{
    #region Data and Properties
    public static Main Instance { get; protected set; }

    public CameraController _camController;
    public int _entryPointId;
    public bool _isLoading;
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

    protected void Start()
    {
        EventManager.onGameStarted.Dispatch();
        AudioManager.Instance.PlayGameStart();
    }
    #endregion

    #region Updates
    protected void Update()
    {
        // Looping over a copy keeps the loop valid when an update adds or removes entities.
        foreach (BaseEntity entity in BaseEntity.s_allEntities.ToArray())
        {
            // Inactive entities, such as templates under an inactive holder, get no updates.
            if (entity.gameObject.activeInHierarchy) entity.TriggerUpdate();
        }
    }

    protected void FixedUpdate()
    {
        foreach (BaseEntity entity in BaseEntity.s_allEntities.ToArray())
        {
            if (entity.gameObject.activeInHierarchy) entity.TriggerFixedUpdate();
        }
    }

    protected void LateUpdate()
    {
        foreach (BaseEntity entity in BaseEntity.s_allEntities.ToArray())
        {
            if (entity.gameObject.activeInHierarchy) entity.TriggerLateUpdate();
        }
    }
    #endregion

    #region Functions
    public void EndGame()
    {
        // Setting the complete flag and removing control happen together, so the player is frozen
        // on the win.
        StageManager.Instance._stageComplete = true;
        PlayerController.Instance._allowControl = false;
        AudioManager.Instance.PlayWin();
    }
    #endregion
}
