/// <summary>
/// Callbacks run when the player enters or leaves an object's interaction range.
/// </summary>
public interface IInteractable
{
    void OnInteractionRangeEntered();
    void OnInteractionRangeExited();
}
