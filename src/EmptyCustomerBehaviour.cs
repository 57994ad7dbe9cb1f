using System;
using GameRolesBehaviourSystem;

/// <summary>
/// Do nothing behaviour for tutorial NPC exercises
/// </summary>
public class EmptyCustomerBehaviour : BaseBehaviour, IHumanBehaviour
{
	/// <summary>
	/// Called to retrieve the state object, used mainly by high level behaviors
	/// to let their parents know which behavior is being executed
	/// </summary>
	/// <returns>The behavior state object</returns>
	public HumanBehaviourState GetState()
	{
		// Returns null, so callers asking which behaviour is running get no state object from this
		// one.
		return null;
	}

	/// <summary>
	/// Activates the behaviour
	/// </summary>
	public void Activate()
	{

	}

	/// <summary>
	/// Deactivates the behaviour
	/// </summary>
	public void Deactivate()
	{

	}

	/// <summary>
	/// The interface events are routed to OnFinished and OnFailed, so subscribers through
	/// IHumanBehaviour attach to those same handlers.
	/// </summary>
	event Action IHumanBehaviour.OnFinished
	{
		add { OnFinished += value; }
		remove { OnFinished -= value; }
	}

	event Action IHumanBehaviour.OnFailed
	{
		add { OnFailed += value; }
		remove { OnFailed -= value; }
	}
} // class EmptyCustomerBehaviour
