using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    #region Data and Properties
    public static AchievementManager Instance { get; protected set; }
	#endregion

	#region Startup
	protected void Awake()
    {
        // This keeps the first instance as the singleton and destroys any later copy.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
	#endregion

	#region Functions
	public void UnlockAchievement(AchievementId id)
    {
        // Undefined ids and practice runs never count toward achievements.
        if (id == AchievementId.UNDEFINED || StageManager.s_isPractice)
            return;
    }
	#endregion

	#region Debug
	[ContextMenu("ClearAllAchievements")]
	public void ClearAllAchievements() { }
    #endregion
}
