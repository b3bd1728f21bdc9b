/// <summary>
/// A weapon that also shakes the camera, with the configured duration and intensity, each time it
/// is used.
/// </summary>
public class BaseAbility : BaseWeapon
{
    public float _screenShakeDuration = 0.25f;
    public float _screenShakeIntensity = 0.25f;

    public override void Use()
    {
        base.Use();
        CameraController.Instance.Shake(_screenShakeDuration, _screenShakeIntensity);
    }
}
