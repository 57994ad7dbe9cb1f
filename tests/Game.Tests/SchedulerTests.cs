/*
 * Exercises Scheduler on its own, without a game: callbacks are registered with a delay and get
 * back a numeric id. Update(elapsed) moves time on and runs whatever has come due, and UnSchedule,
 * by that id, or UnScheduleAll removes entries.
 */
using System.Collections.Generic;
using Xunit;

public class SchedulerTests
{
    [Fact]
    public void CallbacksRunInDueOrderAndUnscheduledOnesNever()
    {
        var scheduler = new Scheduler();
        var calls = new List<string>();
        var first = scheduler.Schedule(() => calls.Add("late"), 2f);
        var dropped = scheduler.Schedule(() => calls.Add("dropped"), 1f);
        scheduler.Schedule(() => calls.Add("early"), 1f);
        scheduler.Schedule(arg => calls.Add((string)arg), "with arg", 1.5f);

        // Ids start at 1, so UnSchedule(0) below names nothing and is a no-op.
        Assert.Equal(1u, first);
        scheduler.UnSchedule(dropped);
        scheduler.UnSchedule(0);
        // 0.5 s in, nothing is due yet.
        scheduler.Update(0.5f);
        Assert.Empty(calls);
        scheduler.Update(2f);

        // One large update runs every due callback in due-time order (1 s, 1.5 s, 2 s), not in
        // registration order, and the removed one is skipped.
        Assert.Equal(new[] { "early", "with arg", "late" }, calls);
    }

    [Fact]
    public void RepeatsRunTheirCountAndUpdatesUntilUnscheduled()
    {
        var scheduler = new Scheduler();
        int counted = 0, updates = 0;
        // The third argument is a repeat count: every 1 s, three times in all.
        scheduler.Schedule(() => counted++, 1f, 3);
        var update = scheduler.ScheduleUpdate(() => updates++, 1f);

        for (int i = 0; i < 5; i++)
        {
            scheduler.Update(1f);
        }
        scheduler.UnSchedule(update);
        scheduler.Update(1f);

        Assert.Equal(3, counted);
        // The update callback runs once per 1 s step, five times, and stops once unscheduled; the
        // repeat stops at its count of 3.
        Assert.Equal(5, updates);
    }

    [Fact]
    public void UnScheduleAllDropsEverythingIncludingDuringATick()
    {
        var scheduler = new Scheduler();
        int calls = 0;
        // Clearing inside a tick also drops the callback and the update due in that same tick, so
        // only one call is counted.
        scheduler.Schedule(() => { calls++; scheduler.UnScheduleAll(); }, 1f);
        scheduler.Schedule(() => calls++, 1f);
        scheduler.ScheduleUpdate(() => calls++, 1f);

        scheduler.Update(1f);
        scheduler.Update(5f);

        Assert.Equal(1, calls);
    }
}
