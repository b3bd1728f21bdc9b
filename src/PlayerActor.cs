/*
 * Player version of the actor. Each HP, MP, max stat and attack change is announced through
 * EventManager events, for UI and other listeners. Dead players cannot attack or take more damage.
 * Respawn requests a return to the current entry point after a delay.
 */
using UnityEngine;

public class PlayerActor : BaseActor
{
    public float _respawnDelay = 0.5f;

    public override void Attack()
    {
        if (_hp <= 0) return;

        base.Attack();
    }

    protected override void ControlledFixedUpdate()
    {
        base.ControlledFixedUpdate();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
    }

    public override void Heal(int amount)
    {
        base.Heal(amount);
        // The event carries the requested amount, not the change applied, which may be smaller
        // because of the cap.
        EventManager.onPlayerHpChanged.Dispatch(amount);
    }

    public override void TakeDamage(int amount = 1, BaseEntity source = null, bool playDeathSound = true)
    {
        // This early return also stops the HP and death events from being sent again after death.
        if (_hp <= 0) return;

        base.TakeDamage(amount, source, playDeathSound);

        // With _hp 2 and amount 3, this sends -3, and because HP is now 0 the death event follows.
        EventManager.onPlayerHpChanged.Dispatch(-amount);

        if (_hp <= 0) EventManager.onPlayerDeath.Dispatch();
    }

    public override void AddMp(float amount)
    {
        base.AddMp(amount);
        EventManager.onPlayerMpChanged.Dispatch(amount);
    }

    public override void ConsumeMp(float amount)
    {
        base.ConsumeMp(amount);

        if (amount > 0) EventManager.onPlayerMpChanged.Dispatch(-amount);
    }

    public override void AddMaxHp(int amount)
    {
        base.AddMaxHp(amount);

        if (amount > 0) EventManager.onPlayerMaxHpChanged.Dispatch(amount);
    }

    public override void AddMaxMp(float amount)
    {
        base.AddMaxMp(amount);

        if (amount > 0) EventManager.onPlayerMaxMpChanged.Dispatch(amount);
    }

    public override void AddBaseAtk(int amount)
    {
        base.AddBaseAtk(amount);
        // Unlike the other stat events, this is sent for zero and negative amounts too, such as
        // the -1 from Sword.Shrink.
        EventManager.onPlayerBaseAtkChanged.Dispatch(amount);
    }

    public void Respawn()
    {
        // The entry point id is read when the delay ends, not when Respawn is called.
        DelayCall(() => EventManager.RespawnPlayer.Dispatch(Main.Instance._entryPointId), _respawnDelay);
    }
}
