/*
 * TimeSpan property starting at a zero duration, with no members of its own.
 */
using System;

public class TimeSpanProperty : Property<TimeSpan>
{
}
