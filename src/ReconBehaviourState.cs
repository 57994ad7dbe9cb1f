/*
 * Saved progress of a crew recon: times, journal, bag, current state and events, plus the cooldown
 * list. CreateBehaviour builds a CrewReconBehaviour, injects the human and then initializes it
 * from this state.
 */
using System;
using System.Collections.Generic;
using GameRolesBehaviourSystem;
using UnityEngine;
using Core.Analytics;

public class ReconBehaviourState : HumanBehaviourState
{
	public long ReconStartTime;
	public long ReconEndTime;
	public int ReconStartRealTime;

	public ReconJournalState Journal;
	public ReconBagState Bag;
	public ReconTypes Type;
	public long WroteTime;

	public long TotalPauseTime;

	public float DecisionTimeProgress;
	public float GenerateEventsProgress;

	public int ReconBagCapacity;

	public Vector3 PremeetingEnemyPos;

	public CrewReconBehaviour.ReconStates State;

	public ReconEvent LastEvent;
	public ReconEvent NextEvent;

	public CrewReconBehaviour.ReconEndingState EndingState;

	public List<int> CooldownState;

	/// <summary>
	/// Overwrites any stored Type before building the behaviour.
	/// </summary>
	public IHumanBehaviour CreateBehaviour(IHuman human, ReconTypes type)
	{
		Type = type;
		return CreateBehaviour(human);
	}

	public override IHumanBehaviour CreateBehaviour(IHuman human)
	{
		// A None type is replaced in the saved state, so the state itself changes to Exploring.
		if (Type == ReconTypes.None)
			Type = ReconTypes.Exploring;
		var behaviour = new CrewReconBehaviour();
		behaviour.Inject(human);
		behaviour.Init(this);
		return behaviour;
	}

	public static IHumanBehaviour Create(IHuman human)
	{
		var state = new ReconBehaviourState();
		var behaviour = state.CreateBehaviour(human);

		return behaviour;
	}
}

/// <summary>
/// A recon meeting: the event type, its position and when the decision began.
/// </summary>
public class ReconMeetingState
{
	public ReconEventTypes Type;
	public Vector3 Position;
	public long DecisionStartTime;
}
