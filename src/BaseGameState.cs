/*
 * Base for game states; subclasses override these empty per-frame and transition hooks.
 */
using UnityEngine;

public class BaseGameState : MonoBehaviour
{
	public virtual void UpdateState() { }
	public virtual void TransitionOut() { }
	public virtual void TransitionIn() { }
}
