/*
 * Records each achievement unlock as a PlayerPrefs flag keyed by "Achievement_" plus the enum name
 * and saves it at once. Only the first instance in the scene is kept. Unlocks are ignored during
 * practice runs, and a context-menu command deletes every flag.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    #region Data and Properties
    public static AchievementManager Instance { get; protected set; }
	#endregion

	#region Startup
	protected void Awake()
    {
        // A later copy destroys its own GameObject, so Instance keeps pointing at the first one.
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
        if (id == AchievementId.UNDEFINED || StageManager.s_isPractice)
            return;
        PlayerPrefs.SetInt("Achievement_" + id, 1);
        PlayerPrefs.Save();
    }
	#endregion

	#region Debug
	[ContextMenu("ClearAllAchievements")]
	public void ClearAllAchievements()
    {
        foreach (AchievementId id in System.Enum.GetValues(typeof(AchievementId)))
            PlayerPrefs.DeleteKey("Achievement_" + id);
        PlayerPrefs.Save();
    }
    #endregion
}
