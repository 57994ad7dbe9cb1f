using System;

namespace TutorialSystem.PersistantTasks
{
	/// <summary>
	/// Task that applies tutorial game zone until the tutor scene is passed
	/// </summary>
	[Serializable]
	public class ApplyTutorGameZoneTask : TutorPersistantTask
	{
		/// <summary>
		/// Checks the game zone state
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public override Behaviour.NodeState Tick(float deltaTime)
		{
			// The zone is checked on every tick. The task stays Running until the scene is passed,
			// then returns Succeed.
			return CheckZoneState();
		}

		/// <summary>
		/// The tutorial manager
		/// </summary>
		[NonSerialized]
		TutorialManager _tutorialManager = null;
		[NonSerialized]
		ITutorialGameZone _zone = null;
		/// <summary>
		/// The tutor zone key.
		/// </summary>
		public string TutorZoneKey;
		/// <summary>
		/// The passed scene key.
		/// </summary>
		public string PassedSceneKey;
		/// <summary>
		/// The tutor human name.
		/// </summary>
		public string TutorHumanName;
		
		/// <summary>
		/// Перключение состояний игровой зоны.
		/// </summary>
		Behaviour.NodeState CheckZoneState()
		{
			// Manager and zone are looked up lazily and cached. A missing manager fails the task;
			// a missing zone does not.
			if (_tutorialManager == null)
			{
				_tutorialManager = Context.Evaluate<TutorialManager>("TutorialManager");
			}

			if (_tutorialManager == null)
			{
				return Behaviour.NodeState.Failed;
			}

			var activateTutor = _tutorialManager.PassedScenes.Contains(PassedSceneKey);

			// Runs every tick, so the zone is overridden repeatedly until the scene is passed and
			// restored on the tick that succeeds.
			UpdateState(activateTutor);
			if (activateTutor)
			{
				return Behaviour.NodeState.Succeed;
			}

			return Behaviour.NodeState.Running;
		}

		/// <summary>
		/// Обновление игрового состояния.
		/// </summary>
		private void UpdateState(bool restore)
		{
			if (_zone == null)
			{
				_zone = Context.Evaluate<ITutorialGameZone>(TutorZoneKey);
			}

			if (_zone == null)
			{
				return;
			}

			// HumanName is set before switching so the tutorial zone recognises the tutor human as
			// soon as it takes over.
			_zone.HumanName = TutorHumanName;
			if (restore)
			{
				_zone.RestoreOriginalZone();
			}
			else
			{
				_zone.OverrideOriginalZone();
			}
		}
	}
}
