/// <summary>
/// Only bit 0 is set, so a ray with this mask hits layer 0 alone.
/// </summary>
public static class LayerUtils
{
    public const int DEFAULT_MASK = 1 << 0;
}
