/*
 * Show and Hide use the configured durations, or a zero-length fade when instant is true.
 */
using UnityEngine;

/// <summary>
/// Fades a CanvasGroup in and out with LeanTween; the GameObject is turned off once hidden.
/// </summary>
public class BaseUI : MonoBehaviour, IShowHide
{
    public CanvasGroup _canvasGroup;
    public float _transitionInTime = 0.25f;
    public float _transitionOutTime = 0.25f;

    public void Show(bool instant = false)
    {
        FadeIn(instant ? 0 : _transitionInTime);
    }

    public void Hide(bool instant = false)
    {
        FadeOut(instant ? 0 : _transitionOutTime);
    }

    public LTDescr FadeIn(float time, float delay = 0)
    {
        // Cancelling a pending fade-out stops its completion from switching the object off after
        // this fade-in starts.
        LeanTween.cancel(_canvasGroup.gameObject);
        // The object is switched back on first, because a finished fade-out turned it off.
        gameObject.SetActive(true);
        return LeanTween.alphaCanvas(_canvasGroup, 1, time).setDelay(delay);
    }

    public void FadeOut(float time, float delay = 0, System.Action onComplete = null)
    {
        LeanTween.cancel(_canvasGroup.gameObject);
        LeanTween.alphaCanvas(_canvasGroup, 0, time).setDelay(delay).setOnComplete(() =>
        {
            // The object is switched off before onComplete runs.
            gameObject.SetActive(false);
            onComplete?.Invoke();
        });
    }
}
