/*
 * Shows stages 0 through the active index and places the dragon room one spacing past the active
 * stage. A nonzero static reset stage marks practice mode and sets the starting stage in Awake.
 */
using UnityEngine;

public class StageManager : MonoBehaviour
{
	#region Data and Properties
	public static int s_resetStage = 0;
	public static StageManager Instance { get; protected set; }
	/// <summary>
	/// Static fields keep their values across scene loads, so the reset stage carries over into the
	/// next scene's Awake.
	/// </summary>
	public static bool s_isPractice { get { return s_resetStage != 0; } } 
	public bool isLastStage { get { return _activeStage == _stages.Length-1; } } 

	public GameObject _dragonRoom;
	public GameObject[] _stages;
	public float _stageSpacing = 30;
	public int _activeStage = 0;
	public bool _stageComplete = false;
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
		SetStage(s_resetStage);
    }
    #endregion

    #region Functions
    // Stages
    public void SetStage(int stageNum)
    {
		// Clamping keeps advancing past the last stage on the last stage.
		_activeStage = Mathf.Clamp(stageNum, 0, _stages.Length-1);
		for (int i=0; i<_stages.Length; ++i)
			_stages[i].SetActive(i <= _activeStage);
		// With a spacing of 30 at stage 2, the room sits at x = 90.
		_dragonRoom.transform.position = Vector3.right * (_stageSpacing * (_activeStage + 1));
    }

	public void TransitionToNextStage()
    {
		SetStage(_activeStage + 1);
    }
	#endregion
}
