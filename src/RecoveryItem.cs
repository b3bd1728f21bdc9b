/*
 * On collection, adds potions, heals the player and restores MP, then floats a colored rich-text
 * summary of the gains above the player.
 */
using UnityEngine;

public class RecoveryItem : BaseCollectable
{
    public int _hpRecoveryAmount;
    public float _mpRecoveryAmount;
    public int _potionsCount;

    protected override void Activate()
    {
        base.Activate();

        PlayerController.Instance.AddPotions(_potionsCount);
        PlayerController.Instance._playerActor.Heal(_hpRecoveryAmount);
        PlayerController.Instance._playerActor.AddMp(_mpRecoveryAmount);

        // Only positive amounts get a line. HP 3, MP 0, potions 1 gives the green HP line, a line
        // break, then the white potions line. If all amounts are zero, the empty message is still
        // thrown.
        string message = string.Empty;

        if (_hpRecoveryAmount > 0) message += $"<color=#00FF00>+{_hpRecoveryAmount} HP</color>";
        // A line break separates each part from the text before it.
        if (message != string.Empty && _mpRecoveryAmount > 0) message += "\n";

        if (_mpRecoveryAmount > 0) message += $"<color=#0000FF>+{_mpRecoveryAmount} MP</color>";
        if (message != string.Empty && _potionsCount > 0) message += "\n";

        if (_potionsCount > 0) message += $"<color=#FFFFFF>+{_potionsCount} potions</color>";

        TextDooberManager.Instance.ThrowDoober(message, PlayerController.Instance._playerActor.transform.position, Color.white);
    }
}
