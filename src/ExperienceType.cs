/// <summary>
/// Sources of experience: harvesting and finding a celebrity.
/// </summary>
public enum ExperienceType
{
    Harvesting,
    CelebrityFound
}
