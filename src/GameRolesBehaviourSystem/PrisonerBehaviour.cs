/*
 * Prisoner behaviour runs the crew recon idle tree against its own new context holding the
 * presenter, a fresh ReconRouteController, and the animation and movement components.
 */
using Core;
using UnityEngine;

namespace GameRolesBehaviourSystem
{
	// Поведение заключённого
	public class PrisonerBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "crew_recon_idle_bt";
		public IHuman Controller { get; private set; }
		public PrisonerBehaviour(IHuman controller)
		{
			Controller = controller;

			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			// The presenter is dereferenced at once, so Controller must already provide one at
			// construction.
			HumanPresenter presenter = Controller.GetPresenter();
			_treeContext = new Core.Data.DynamicContext();
			_treeContext.Set("HumanPresenter", presenter);
			_treeContext.Set("HumanRouteComponent", new ReconRouteController(presenter));
			_treeContext.Set("HumanAnimationComponent", presenter.AnimationComponent);
			_treeContext.Set("HumanMovementComponent", presenter.HumanMovementComponent);
		}		
	}
}
