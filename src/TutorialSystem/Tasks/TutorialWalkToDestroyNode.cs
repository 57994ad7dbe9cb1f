/*
 * Behaviour-tree node that walks one human to the destroy zone and removes it from the pool on
 * arrival. OnStart finds the presenter, first in the active human pool by HumanId and then in the
 * context under HumanContextKey, and throws if neither lookup yields one. Tick lazily requests a
 * route to the destroy zone and hands it to the presenter's waypoint. It keeps returning Running
 * until movement stops at that waypoint.
 */
using UnityEngine;
using System;
using PathfindingSystem;

namespace TutorialSystem.Tasks {
	[Serializable]
	public class TutorialWalkToDestroyNode : Behaviour.TreeNode {
		public string HumanId;
        public string HumanContextKey = "HumanPresenter";

        [System.NonSerialized]
        private WaypointController waypoint;

        [System.NonSerialized]
        private HumanPresenter humanPresenter;

        public TutorialWalkToDestroyNode ():base() {
		}		

		protected override void OnStart() {
			SetState(Behaviour.NodeState.Running);

			bool foundById = false;
            bool foundByContext = false;

            // The pool lookup takes priority, and the context key is read only when no active
            // human matches HumanId.
            humanPresenter = ViewController.Instance.HumanPoolPresenter.GetActiveHumanForName(HumanId);
            if (humanPresenter != null)
            {
                foundById = true;
            }
            else
            {
                humanPresenter = Context.Evaluate<HumanPresenter>(HumanContextKey);
                if (humanPresenter != null)
                {
                    foundByContext = true;
                }
            }


            if (humanPresenter == null)
			{
                if (!foundById)
                    throw new InvalidOperationException("Cannot find HumanPresenter in HumanPool, id = " + HumanId);
                else if (!foundByContext)
                    throw new InvalidOperationException("Cannot find HumanPresenter BehaviourContext, id = " + HumanContextKey);
                else
                    throw new InvalidOperationException("Cannot find HumanPresenter, id = " + HumanId + ", key = " + HumanContextKey);
            }
 				
		}

		public override Behaviour.NodeState Tick(float dt) {

            if (waypoint == null)
            {
                // The route is requested on every tick until one is returned, so a null route
                // simply retries on the next tick.
                waypoint = Game.Controller.City.SpawnDestroyController.GetRouteToDestroyZone(humanPresenter);
                if (waypoint != null)
                {
                    humanPresenter.Waypoint.Set(waypoint,false);
                }
            }

            // Arrival means movement is idle and the last target is this route's waypoint; an idle
            // human whose last target is elsewhere keeps the node Running.
            if (humanPresenter != null && !humanPresenter.HumanMovementComponent.IsInProgress && humanPresenter.HumanMovementComponent.LastTargetWaypoint.Value == waypoint)
            {
                ViewController.Instance.HumanPoolPresenter.DeactivateHuman(humanPresenter, true);
                return SetState(Behaviour.NodeState.Succeed);
            }
            else
            {
                return SetState(Behaviour.NodeState.Running);
            }
		}	
	}
}
