/// <summary>
/// Fade-style show and hide with optional instant mode; BaseUI implements it.
/// </summary>
public interface IShowHide
{
    void Show(bool instant = false);
    void Hide(bool instant = false);
}
