/*
 * Damages any entity that enters. If the entity is the player, it also starts a respawn, whatever
 * HP remains.
 */
using UnityEngine;

public class HazardArea : MonoBehaviour
{
    public int _damage;

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        BaseEntity entity = collision.GetComponentInParent<BaseEntity>();

        if (entity != null)
        {
            entity.TakeDamage(_damage);

            PlayerActor player = entity as PlayerActor;

            if (player != null)
            {
                player.Respawn();
            }
        }
    }
}
