/// <summary>
/// Names the achievements a trigger can award; UNDEFINED is the zero default.
/// </summary>
public enum AchievementId
{
    UNDEFINED,
    FirstStage
}
