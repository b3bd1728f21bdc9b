/*
 * On collection, raises the player's max HP, max MP, base attack and max potions. Zero fields are
 * still applied, and only the base attack call sends an event for zero.
 */
using UnityEngine;

public class StatIncreaseItem : BaseCollectable
{
    public int _maxHp;
    public int _maxMp;
    public int _baseAtk;
    public int _maxPotions;

    protected override void Activate()
    {
        base.Activate();

        var playerActor = PlayerController.Instance._playerActor;

        playerActor.AddMaxHp(_maxHp);
        playerActor.AddMaxMp(_maxMp);
        playerActor.AddBaseAtk(_baseAtk);

        PlayerController.Instance.AddMaxPotions(_maxPotions);
    }
}
