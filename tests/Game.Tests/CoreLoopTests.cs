/*
 * Checks how the state machine switches states and how the game boots. One test drives a
 * StateMachine directly, with states that log their Start and End calls into one shared list. The
 * other creates the game through GameRun without running it and watches the active scene change as
 * frames pass.
 */
using System.Collections.Generic;
using StateMachineNameSpace;
using UnityEngine.SceneManagement;
using Xunit;

public class CoreLoopTests
{
    /// <summary>
    /// Each instance appends to the list it was given, so the list's order across all states is the
    /// order in which the machine called them.
    /// </summary>
    private sealed class Recording : State
    {
        private readonly List<string> _calls;

        public Recording(StateMachine machine, string name, List<string> calls) : base(machine)
        {
            _name = name;
            _calls = calls;
        }

        public override void Start()
        {
            _calls.Add("start " + _name);
        }

        public override void End()
        {
            _calls.Add("end " + _name);
        }
    }

    [Fact]
    public void GoToStateEndsTheOldStateAndStartsTheNewAndIgnoresUnknownNames()
    {
        var machine = new StateMachine();
        var calls = new List<string>();
        machine.AddState(new Recording(machine, "A", calls));
        machine.AddState(new Recording(machine, "B", calls));

        machine.GoToState("A");
        machine.GoToState("B");
        // C was never added, so this switch is ignored: the log keeps its three entries and B
        // stays current.
        machine.GoToState("C");

        Assert.Equal(new[] { "start A", "end A", "start B" }, calls);
        Assert.Equal("B", machine.CurrentState.Name);
    }

    [Fact]
    public void TheLoopStartsAtInitInTheLoadingSceneAndGoesInGameWithTheCity()
    {
        using (var run = new GameRun(false))
        {
            // With GameRun(false), no frames have run yet, so these two frames are the loop's
            // first steps.
            run.Frames(2);
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

            run.Until(() => Game.Running.Value, "Game.Running");
            Assert.Equal("InGameScene", SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByName("BaseCity").isLoaded);
        }
    }
}
