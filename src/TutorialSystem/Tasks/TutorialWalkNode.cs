/*
 * Finds a human presenter, first in the active human pool by the name HumanId and otherwise in the
 * context under HumanContextKey. It gives that presenter a DestroyTutorialBehaviour and succeeds.
 * If neither lookup yields a presenter, it throws InvalidOperationException instead of setting
 * Failed.
 */
using System;
using Behaviour;
using Core;

namespace TutorialSystem.Tasks
{
	[Serializable]
	public class TutorialWalkNode : TreeNode
	{
		public string HumanId;
		/// <summary>
		/// Defaults to the key SetCitizenTask writes, so the two nodes chain without extra setup.
		/// </summary>
		public string HumanContextKey = "HumanPresenter";

		public TutorialWalkNode()
		{
		}
	
		protected override void OnStart()
		{
			// The node is marked Running before the lookups and stays so if an exception is
			// thrown.
			SetState(NodeState.Running);

			var humanFoundById = false;
			var humanFoundByContext = false;

			var human = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.GetActiveHumanForName(HumanId);
			if (human != null)
			{
				humanFoundById = true;
			}
			else
			{
				// The context is consulted only when the pool lookup by name returns null.
				human = Context.Evaluate<HumanPresenter>(HumanContextKey);
				if (human != null)
				{
					humanFoundByContext = true;
				}
			}

			if (human == null)
			{
				if (!humanFoundById)
				{
					throw new InvalidOperationException("Cannot find HumanPresenter in HumanPool, id = " + HumanId);
				}

				if (!humanFoundByContext)
				{
					throw new InvalidOperationException("Cannot find HumanPresenter BehaviourContext, id = " +
					                                    HumanContextKey);
				}
				
				throw new InvalidOperationException("Cannot find HumanPresenter, id = " + HumanId + ", key = " +
				                                    HumanContextKey);
			}

			var behaviour = new GameRolesBehaviourSystem.DestroyTutorialBehaviour(human);
			human.BehaviourComponent.SetBehaviour(behaviour);
			
			SetState(NodeState.Succeed);
		}

		public override NodeState Tick(float dt)
		{
			return State;
		}
	}
}
