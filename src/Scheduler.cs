/*
 * Runs callbacks once, a fixed number of times, or forever, on a clock that only Update advances.
 * Each call returns an id that UnSchedule takes. Update fires every entry due by the new time,
 * earliest first and by id on ties. Each entry is removed or rescheduled before its callback runs,
 * so a callback may unschedule itself or others. Entries added during a pass wait for the next
 * Update.
 */
using System;
using System.Collections.Generic;

public class Scheduler
{
    private class Entry
    {
        public uint Id;
        public Action Callback;
        public double Due;
        public float Interval;
        public int RepeatsLeft;
    }

    /// <summary>
    /// Any negative RepeatsLeft is never decremented, so such an entry never reaches zero and is
    /// never removed by firing.
    /// </summary>
    private const int kRepeatForever = -1;

    private readonly List<Entry> _entries = new List<Entry>();
    /// <summary>
    /// Starting at 1 keeps 0 free to mean no schedule.
    /// </summary>
    private uint _nextId = 1;
    private double _time;

    public uint Schedule(Action callback, float delay)
    {
        return Add(callback, delay, 1);
    }

    /// <summary>
    /// A repeatCount of 0 acts like 1: RepeatsLeft is not decremented, equals zero at the first
    /// firing, and the entry is removed after one call.
    /// </summary>
    public uint Schedule(Action callback, float interval, int repeatCount)
    {
        return Add(callback, interval, repeatCount);
    }

    public uint Schedule(Action<object> callback, object arg, float delay)
    {
        return Add(() => callback(arg), delay, 1);
    }

    public uint ScheduleUpdate(Action callback, float interval)
    {
        return Add(callback, interval, kRepeatForever);
    }

    public void UnSchedule(uint id)
    {
        _entries.RemoveAll(e => e.Id == id);
    }

    public void UnScheduleAll()
    {
        _entries.Clear();
    }

    public void Update(float deltaTime)
    {
        _time += deltaTime;

        var due = _entries.FindAll(e => e.Due <= _time);
        due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Id.CompareTo(b.Id));

        foreach (var entry in due)
        {
            // Skips entries that a callback earlier in this same pass unscheduled.
            if (!_entries.Contains(entry))
            {
                continue;
            }

            if (entry.RepeatsLeft > 0)
            {
                entry.RepeatsLeft--;
            }

            if (entry.RepeatsLeft == 0)
            {
                _entries.Remove(entry);
            }
            else
            {
                // This keeps the interval's phase. If Update came late by more than an interval,
                // or the interval is 0, the next due time restarts from now. Example: interval 1
                // and due 1, with time jumping to 3.5, gives 2, which is still due, so 4.5. An
                // entry therefore fires at most once per Update.
                entry.Due += entry.Interval;
                if (entry.Due <= _time)
                {
                    entry.Due = _time + entry.Interval;
                }
            }

            // The callback runs last, so a callback that reschedules or unschedules its own id
            // sees the entry already updated.
            entry.Callback();
        }
    }

    private uint Add(Action callback, float interval, int repeatCount)
    {
        var entry = new Entry
        {
            Id = _nextId++,
            Callback = callback,
            Due = _time + interval,
            Interval = interval,
            RepeatsLeft = repeatCount
        };
        _entries.Add(entry);
        return entry.Id;
    }
}
