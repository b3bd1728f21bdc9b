/*
 * An NPC becomes the player's interaction target while the player's body is inside its trigger,
 * and stops being one when it leaves. Entering range shows the NPC's dialog and, if it can
 * interact, interacts at once; leaving hides the dialog. Subclasses fill in ShowDialog and
 * Interact.
 */
using UnityEngine;

public class BaseNpcActor : BaseActor, IInteractable
{
    public TextUI _dialog;

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the player actor's own collider counts, so the sword and other colliders of the
        // player are ignored.
        if (PlayerController.Instance != null && collision == PlayerController.Instance._playerActor._collider)
        {
            PlayerController.Instance.SetInteractionTarget(this);
        }
    }

    protected void OnTriggerExit2D(Collider2D collision)
    {
        if (PlayerController.Instance != null && collision == PlayerController.Instance._playerActor._collider)
        {
            PlayerController.Instance.RemoveInteractionTarget(this);
        }
    }

    public void OnInteractionRangeEntered()
    {
        // There is no interact key, so stepping into range interacts at once.
        ShowDialog();
        if (CanInteract()) Interact();
    }

    public void OnInteractionRangeExited()
    {
        _dialog.Hide();
    }

    /// <summary>
    /// A dead NPC does not interact, though its dialog is still shown.
    /// </summary>
    public virtual bool CanInteract()
    {
        return _isAlive;
    }

    public virtual void Interact()
    {

    }

    public virtual void ShowDialog()
    {

    }

    /// <summary>
    /// Sets the text first and then fades the dialog in.
    /// </summary>
    public void ShowDialog(string text)
    {
        _dialog.SetText(text);
        _dialog.Show();
    }
}
