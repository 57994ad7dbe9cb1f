/*
 * Base for states kept by StateMachine: subclasses set _name, the key the machine stores them
 * under, and override Start, End and Pause, which do nothing here.
 */
namespace StateMachineNameSpace
{
    public abstract class State
    {
        protected string _name;
        protected StateMachine _stateMachine;

        protected State(StateMachine machine)
        {
            _stateMachine = machine;
        }

        public string Name
        {
            get { return _name; }
        }

        public virtual void Start()
        {
        }

        public virtual void End()
        {
        }

        public virtual void Pause(bool pause)
        {
        }
    }
}
