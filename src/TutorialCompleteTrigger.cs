/*
 * Completes the target tutorial when any collider enters this trigger.
 */
using UnityEngine;

public class TutorialCompleteTrigger : MonoBehaviour
{
    public TutorialTrigger _target;

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        _target.Complete();
    }
}
