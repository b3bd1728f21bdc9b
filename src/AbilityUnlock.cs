/*
 * Unlocks one ability on the player controller once the collect animation finishes, and removes
 * itself at load if that ability is already unlocked.
 */
using UnityEngine;

public class AbilityUnlock : BaseCollectable
{
    public AbilityId _ability = AbilityId.Undefined;

    protected override void Awake()
    {
        if (Unlocked())
        {
            Destroy(gameObject);
            // Returning skips base.Awake, so a pickup removed here never joins s_allEntities or
            // runs Init.
            return;
        }

        base.Awake();
    }

    protected bool Unlocked()
    {
        return PlayerController.Instance != null && PlayerController.Instance._unlockedAbilities.Contains(_ability);
    }

    protected override void Activate()
    {
        base.Activate();
        PlayerController.Instance.UnlockAbility(_ability);
    }
}
