/// <summary>
/// Names an emotion sprite by group and sprite name, with two placement flags.
/// </summary>
public class HumanEmotionInfo
{
    public string GroupName;
    public string SpriteName;
    public bool OnTheRight;
    public bool OnTheTop;
}
