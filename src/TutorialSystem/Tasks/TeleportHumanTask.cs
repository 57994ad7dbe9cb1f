/*
 * Moves a tutorial human to a fixed position: it detaches the human from the user's staff if
 * employed, clears its crew post, sets both its data position and presenter transform, and halts
 * its movement.
 */
using System;
using Behaviour;
using Core.Data;
using UnityEngine;

namespace TutorialSystem.Tasks
{
	[Serializable]
	public class TeleportHumanTask : TreeNode
	{
		public string HumanId;
		public Vector3 Position;

		protected override void OnStart()
		{
			// Failed is set first so the node stays failed if any later step throws.
			SetState(NodeState.Failed);
			HumanId = Context.EvaluateKey(HumanId);

			IHuman human = Context.Evaluate<IHuman>(HumanId);
			IEmployeesController employeesController = Game.Controller.User.Employees;
			IEmployee employee = employeesController.GetEmployee(human.Id);
			if (employee != null)
			{
				employeesController.DetachStaff(employee);
			}

			human.SetPost (HumanCharacteristic.Post.Crew, false);
			human.SetPosition(Position);
			human.GetPresenter().transform.position = Position;
			HumanMovementComponent movementComponent = human.GetPresenter().GetComponent<HumanMovementComponent>();
			movementComponent.StopMove();

			SetState(NodeState.Succeed);
		}

		public override NodeState Tick(float deltaTime)
		{
			return State;
		}
	}
}
