/*
 * Enables or disables interaction for the floor of the interior currently shown in the city. The
 * floor is found as a FloorPresenter among the interior presenter's children, and ActionType
 * reuses SetDoubleTap's Enable/Disable enum. A missing interior or floor only logs a warning, and
 * the node succeeds either way.
 */
using System;
using Behaviour;
using Core;
using Core.Data;
using TutorialSystem;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class SetBuildingFloorActivity : TreeNode
{
		#region Public properties

		public SetDoubleTap.ActionTypes ActionType;

		#endregion

		#region Overrides

		protected override void OnStart()
		{
				var currentInterrior = Game.Controller.City.CurrentInterrior.Value;
				if (currentInterrior != null)
				{
						var floorPresenter = currentInterrior.GetPresenter().GetComponentInChildren<FloorPresenter>();
						if (floorPresenter != null)
						{
								// Any value other than Disable enables the floor.
								if (ActionType == SetDoubleTap.ActionTypes.Disable)
								{
										Game.Interaction.DisableInteractive(new[] { floorPresenter.Id });
								}
								else
								{
										Game.Interaction.EnableInteractive(new[] { floorPresenter.Id });
								}
						}
						else
						{
								Debug.LogWarning("[SetBuildingFloorActivity] Floor is null");
						}
				}
				else
				{
						Debug.LogWarning("[SetBuildingFloorActivity] Building is null");
				}


				SetState(NodeState.Succeed);
		}

		public override NodeState Tick(float deltaTime)
		{
				return State;
		}

		#endregion
}
