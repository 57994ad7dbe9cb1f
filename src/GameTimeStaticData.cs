/// <summary>
/// Game calendar: a day lasts OneDayInRealTimeSeconds, a week DaysInWeek days, and a month runs
/// through every week number from WeeksMin to WeeksMax.
/// </summary>
public class GameTimeStaticData
{
    public int DaysMin = 1;
    public int DaysMax = 28;
    public int WeeksMin = 1;
    public int WeeksMax = 4;
    public int MonthsMin = 1;
    public int MonthsMax = 12;
    public int OneDayInRealTimeSeconds = 60;
    public int DaysInWeek = 7;
}
