/*
 * Turns durations and prices into short display strings. Both TimeToString overloads split a time
 * into days, hours, minutes and seconds, then pass them to ConvertTimeToString. That method
 * appends only the units greater than zero, each followed by a space.
 */
using System;

public static class Formating
{
    static string kDays = "{0:D2}d";
    static string kDaysSimple = "{0}d";
    static string kHours = "{0:D2}h";
    static string kHoursSimple = "{0}h";
    static string kMinutes = "{0:D2}m";
    static string kMinutesSimple = "{0}m";
    static string kSeconds = "{0:D2}s";
    static string kSecondsSimple = "{0}s";

    public static string TimeToString(TimeSpan time, bool shouldShowZeroSeconds = true)
    {
        return ConvertTimeToString(time.Days, time.Hours, time.Minutes, time.Seconds, shouldShowZeroSeconds);
    }

    public static string TimeToString(float time, bool shouldShowZeroSeconds = true)
    {
        // The float is cast to int first, which drops fractions of a second; 3725.9 gives 0 days,
        // 1 hour, 2 minutes and 5 seconds.
        int day = (int)time / (60 * 60 * 24);
        int remainder = (int)time % (60 * 60 * 24);

        int hours = remainder / (60 * 60);
        remainder %= (60 * 60);
        int minutes = remainder / 60;
        int seconds = remainder % 60;

        return ConvertTimeToString(day, hours, minutes, seconds, shouldShowZeroSeconds);
    }

    static string ConvertTimeToString(int day, int hours, int minutes, int seconds, bool shouldShowZeroSeconds = true)
    {
        string returnVal = string.Empty;
        if (day > 0)
        {
            if (day >= 10)
                returnVal = string.Format(kDays, day) + " ";
            else
                returnVal = string.Format(kDaysSimple, day) + " ";
        }

        if (hours > 0)
        {
            if (hours >= 10)
                returnVal += string.Format(kHours, hours) + " ";
            else
                returnVal += string.Format(kHoursSimple, hours) + " ";
        }

        // Seconds are padded to two digits only when a minutes part is shown, so that example
        // prints "1h 2m 05s", while 5 seconds alone prints "5s".
        string minuteFormat = kSecondsSimple;
        if (minutes > 0)
        {
            if (minutes >= 10)
                returnVal += string.Format(kMinutes, minutes) + " ";
            else
                returnVal += string.Format(kMinutesSimple, minutes) + " ";

            minuteFormat = kSeconds;
        }

        // When there is a day count, seconds are never shown, and the result keeps its trailing
        // space.
        if (day > 0)
            return returnVal;

        if (seconds > 0 || shouldShowZeroSeconds)
            returnVal += string.Format(minuteFormat, seconds);

        return returnVal;
    }

    public static string MoneyToString(float price)
    {
        // N0 rounds to a whole number and uses the current culture's group separator.
        return price.ToString("N0");
    }
}
