/*
 * A human's current activity: it is activated and deactivated, signals finish or failure, and
 * returns its saved state.
 */
using System;

public interface IHumanBehaviour
{
	event Action OnFinished;
	event Action OnFailed;

	void Activate();
	void Deactivate();
	HumanBehaviourState GetState();
}
