/// <summary>
/// Marks enemies: BaseWeapon.CanDamage keeps them from hurting each other.
/// </summary>
public class BaseEnemyActor : BaseActor
{
}
