/*
 * Builds, once per type load, a lookup from each AnimationType integer value to its enum name, so
 * AsString returns that name without calling ToString on every use.
 */
using System.Collections.Generic;

public static class AnimationTypeExtensions
{
    private static Dictionary<int,string> animationTypesAsStrings;

    static AnimationTypeExtensions()
    {
        animationTypesAsStrings = new Dictionary<int, string>();

        foreach (GameConstants.Human.AnimationType type in System.Enum.GetValues(typeof(GameConstants.Human.AnimationType)))
        {
            animationTypesAsStrings.Add((int)type, type.ToString());
        }
    }

    public static string AsString(this GameConstants.Human.AnimationType type)
    {
        return animationTypesAsStrings[(int)type];
    }

}
