/*
 * Keeps states by name and switches between them, with one current state at a time.
 */
using System.Collections.Generic;

namespace StateMachineNameSpace
{
    public class StateMachine
    {
        private readonly Dictionary<string, State> _states = new Dictionary<string, State>();
        private State _currentState;

        public State CurrentState
        {
            get { return _currentState; }
        }

        public void AddState(State state)
        {
            // A state whose name is already in use replaces the earlier one.
            _states[state.Name] = state;
        }

        public void GoToState(string stateName)
        {
            State next;
            if (!_states.TryGetValue(stateName, out next))
            {
                // An unknown name leaves the current state unchanged.
                Logger.Error.Log(this, "Unknown state " + stateName);
                return;
            }

            // CurrentState already points to the new state when the old one's End runs, and Start
            // runs last. Going to the current state ends it and then starts it again.
            var previous = _currentState;
            _currentState = next;
            if (previous != null)
            {
                previous.End();
            }
            next.Start();
        }

        public void Pause(bool pause)
        {
            if (_currentState != null)
            {
                _currentState.Pause(pause);
            }
        }
    }
}
