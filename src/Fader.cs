/// <summary>
/// The one Fader; a second destroys itself in Awake. CrossFade fades in, runs onFaded once fully
/// shown, waits holdTime, then fades out and runs onComplete.
/// </summary>
public class Fader : BaseUI
{
    public static Fader Instance { get; protected set; }

    protected void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void CrossFade(float fadeInTime, float holdTime, float fadeOutTime, System.Action onFaded, float delay, System.Action onComplete)
    {
        FadeIn(fadeInTime, delay).setOnComplete(() =>
        {
            onFaded();
            FadeOut(fadeOutTime, holdTime, onComplete);
        });
    }
}
