/*
 * On collection, adds _value money and floats "+$" and the value, for example "+$5", in yellow
 * above the player.
 */
using UnityEngine;

public class MoneyItem : BaseCollectable
{
    public int _value;

    protected override void Activate()
    {
        base.Activate();
        PlayerController.Instance.AddMoney(_value);
        TextDooberManager.Instance.ThrowDoober($"+${_value}", PlayerController.Instance._playerActor.transform.position, Color.yellow);
    }
}
