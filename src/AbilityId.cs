/// <summary>
/// Names the abilities an unlock can grant; Undefined is the zero default.
/// </summary>
public enum AbilityId
{
    Undefined,
    DoubleJump,
    Glide
}
