/// <summary>
/// Experience points and level; a new instance starts at level 1 with zero experience.
/// </summary>
public class UserExperienceState
{
    public int Experience;

    public int Level = 1;
}
