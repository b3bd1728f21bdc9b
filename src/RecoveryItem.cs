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

        string message = string.Empty;

        if (_hpRecoveryAmount > 0) message += $"<color=#00FF00>+{_hpRecoveryAmount} HP</color>";
        // The line break is added after any earlier text, even if the MP part is skipped, so "+5
        // HP" is followed by a break either way.
        if (message != string.Empty) message += "\n";

        if (_mpRecoveryAmount > 0) message += $"<color=#0000FF>+{_mpRecoveryAmount} MP</color>";
        if (message != string.Empty) message += "\n";

        if (_potionsCount > 0) message += $"<color=#FFFFFF>+{_potionsCount} potions</color>";

        TextDooberManager.Instance.ThrowDoober(message, PlayerController.Instance._playerActor.transform.position, Color.white);
    }
}
