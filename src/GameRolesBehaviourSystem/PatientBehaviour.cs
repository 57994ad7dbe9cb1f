/*
 * Patient behaviour runs the crew recon idle tree, the same key PrisonerBehaviour uses, against
 * its own new context holding the presenter, a fresh ReconRouteController, and the movement and
 * animation components.
 */
using Core;
using UnityEngine;

namespace GameRolesBehaviourSystem
{
	// Поведение пациента
	public class PatientBehaviour : BaseHumanBehaviour
	{
		private const string _btResourceKey = "crew_recon_idle_bt";
		public IHuman Controller { get; private set; }
		public PatientBehaviour(IHuman controller)
		{
			Controller = controller;
			_behaviourTree = BehaviourTreePool.CreateBehaviourTree(_btResourceKey);
			// The presenter is dereferenced straight away, so Controller must already provide one
			// when this is constructed.
			HumanPresenter presenter = Controller.GetPresenter();
			_treeContext = new Core.Data.DynamicContext();
			_treeContext.Set("HumanPresenter", presenter);
			_treeContext.Set("HumanRouteComponent", new ReconRouteController(presenter));
			_treeContext.Set("HumanMovementComponent", presenter.HumanMovementComponent);
			_treeContext.Set("HumanAnimationComponent", presenter.AnimationComponent);
		}
	}
}
