/*
 * State machine that also raises events when a level loads and when it is destroyed; each event is
 * skipped while nothing is subscribed to it.
 */
using System;
using StateMachineNameSpace;

namespace CoreLoop
{
    public class GameStateMachine : StateMachine
    {
        public event Action OnDestroyEvent;
        public event Action<int> OnLevelWasLoadedEvent;

        public void LevelWasLoaded(int level)
        {
            if (OnLevelWasLoadedEvent != null)
            {
                OnLevelWasLoadedEvent(level);
            }
        }

        public void Destroy()
        {
            if (OnDestroyEvent != null)
            {
                OnDestroyEvent();
            }
        }
    }
}
