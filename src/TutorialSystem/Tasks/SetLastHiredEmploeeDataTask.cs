/*
 * Behaviour-tree task that takes the last employee from the resolved employees controller and
 * stores that employee's human id, human, presenter and presenter transform in the shared context
 * under four keys. Later nodes can then read that human through those keys.
 */
using UnityEngine;
using System.Linq;

namespace TutorialSystem.Tasks {
	[System.Serializable]
	[CoreEditor.Category("Human")]
	public class SetLastHiredEmploeeDataTask : Behaviour.TreeNode {

		string HumanIdKey = "human_id_key";
		string HumanKey = "human_key";
		string HumanPresenter = "human_presenter_key";
		string HumanTransform  = "human_transform_key";

		public SetLastHiredEmploeeDataTask () {
		}

		protected override void OnStart () {
			// Failed is set first, so an empty employee list leaves the node failed when it
			// returns early.
			SetState(Behaviour.NodeState.Failed);

			var employees = DependecyInjection.DependencyResolver<IEmployeesController>.Resolve();
			var employee = employees.Employees.LastOrDefault();
			if (employee == null) {
				return;
			}

			Context.Set(HumanIdKey, employee.Human.Id);
			Context.Set(HumanKey, employee.Human);
			Context.Set(HumanPresenter, employee.Human.GetPresenter());
			Context.Set(HumanTransform, employee.Human.GetPresenter().transform);
			SetState(Behaviour.NodeState.Succeed);
		}

		public override Behaviour.NodeState Tick(float deltaTime) {

			return State;
		}
	}
}
