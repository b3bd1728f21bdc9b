/*
 * Pressed is true from pointer down until pointer up; Program calls both handlers directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HoldButtonUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    protected bool _pressed;

    public bool Pressed()
    {
        return _pressed;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _pressed = false;
    }
}
