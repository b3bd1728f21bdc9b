/*
 * Makes an entity a one-time pickup. Touching anything under a PlayerActor, by trigger or by
 * collision, collects it and plays heal particles and a sound. A 0.33 second rise-and-shrink tween
 * then runs, and when it ends Activate applies the subclass's effect and the object is destroyed.
 */
using UnityEngine;

public class BaseCollectable : BaseEntity
{
    public AudioClip[] _collectSfx;

    protected bool _collected;

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponentInParent<PlayerActor>() != null)
        {
            Collect();
        }
    }

    protected void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.GetComponentInParent<PlayerActor>() != null)
        {
            Collect();
        }
    }

    public virtual void Collect()
    {
        // The flag makes any later contact during the tween do nothing.
        if (_collected) return;

        _collected = true;

        ParticleManager.Instance.EmitHealParticles(transform.position, 10);
        AudioManager.Instance.PlayOneShot(_collectSfx);

        Hide();
    }

    public override void Hide(bool instant = false)
    {
        // Cancelling first stops any earlier tween on this object from competing with the collect
        // animation.
        LeanTween.cancel(gameObject);

        LeanTween.moveY(gameObject, transform.position.y + 1.75f, 0.33f)
            .setEase(LeanTweenType.easeInOutBack);

        LeanTween.scale(gameObject, Vector3.one * 0.01f, 0.33f)
            .setEase(LeanTweenType.easeInOutBack)
            .setOnComplete(OnCollectComplete);
    }

    protected void OnCollectComplete()
    {
        Activate();
        Destroy(gameObject);
    }

    protected virtual void Activate()
    {

    }
}
