/*
 * When a 2D collider enters, unlocks _id on any stage if _requiredSwordLength is negative,
 * otherwise only when it equals the active stage index.
 */
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
    public AchievementId _id;
    public int _requiredSwordLength = -1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (_requiredSwordLength < 0 || _requiredSwordLength == StageManager.Instance._activeStage)
        {
            AchievementManager.Instance.UnlockAchievement(_id);
        }
    }
}
