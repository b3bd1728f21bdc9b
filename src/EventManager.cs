/// <summary>
/// Global static events for scene changes, game start, player stats, money and the player actor.
/// Each is one shared readonly EventCallback, typed by the value it carries, so subscribers and
/// raisers use the same object.
/// </summary>
public static class EventManager
{
    #region Event List
    // Scenes
    public static readonly EventCallback onSceneChanged = new EventCallback();

    // Game
    public static readonly EventCallback onGameStarted = new EventCallback();

    // Player HP values
    public static readonly EventCallback<int> onPlayerHpChanged = new EventCallback<int>();
    /// <summary>
    /// Energy values are floats while hit points and potions are ints, so handlers must match the
    /// event's type.
    /// </summary>
    public static readonly EventCallback<float> onPlayerMpChanged = new EventCallback<float>(); // energy / runes / mp
    public static readonly EventCallback<int> onPlayerPotionsCountChanged = new EventCallback<int>();

    public static readonly EventCallback<int> onPlayerMaxHpChanged = new EventCallback<int>();
    public static readonly EventCallback<float> onPlayerMaxMpChanged = new EventCallback<float>(); // energy / runes / mp
    public static readonly EventCallback<int> onPlayerMaxPotionsChanged = new EventCallback<int>();

    // Player Attack
    public static readonly EventCallback<int> onPlayerBaseAtkChanged = new EventCallback<int>();

    // Player $
    public static readonly EventCallback<int> onPlayerMoneyChanged = new EventCallback<int>();

    // Player Actor
    public static readonly EventCallback<PlayerActor> onPlayerToggle = new EventCallback<PlayerActor>();
    public static readonly EventCallback<AbilityId> onPlayerAbilityUnlock = new EventCallback<AbilityId>();
    public static readonly EventCallback<int> RespawnPlayer = new EventCallback<int>();
    public static readonly EventCallback onPlayerDeath = new EventCallback();
    #endregion
}
