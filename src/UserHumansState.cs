/*
 * Holds the user's lists of human states and human types.
 */
using System.Collections.Generic;


public class UserHumansState
{
    public List<HumanState> Humans;
    public List<HumanType> Types;
}
