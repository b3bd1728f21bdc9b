/*
 * Fades in a tutorial text once, on game start or when something enters the trigger, depending on
 * the flags. The text fades out on exit or when Complete is called from elsewhere.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public TextUI _text;
    public bool _showOnEntry = true;
    public bool _completeOnExit = true;
    public float _showDelay;
    public bool _showOnGameState;

    protected bool _shown;
    protected bool _completed;

    protected void Awake()
    {
        EventManager.onGameStarted.Register(OnGameStart);
    }

    protected void OnDestroy()
    {
        EventManager.onGameStarted.Unregister(OnGameStart);
    }

    public void OnGameStart()
    {
        if (_showOnGameState) Show();
    }

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        if (_showOnEntry) Show();
    }

    public void Show()
    {
        if (_shown) return;
        _text.FadeIn(1, _showDelay);
        _shown = true;
    }

    protected void OnTriggerExit2D(Collider2D collision)
    {
        if (_completeOnExit) Complete();
    }

    public void Complete()
    {
        // Complete needs the text to have been shown. A call made before Show is not remembered,
        // so the text can still appear afterwards.
        if (_completed) return;

        if (_shown)
        {
            _text.FadeOut(1);
            _completed = true;
        }
    }
}
