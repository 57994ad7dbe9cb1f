/*
 * Base for planter leaves: at init it resolves an IPlanterController under planterControllerKey
 * into _planterController, which the planter tasks null-check before acting.
 */
using System;
using Behaviour;
using CoreEditor;

[Serializable, Category("Human Behaviour/Growing")]
public abstract class StaffPlanterTask : HumanTask
{
	[NonSerialized]
	protected IPlanterController _planterController;

	public string planterControllerKey = "PlanterController";

	protected StaffPlanterTask()
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		_planterController = Context.Evaluate<IPlanterController>(planterControllerKey);
	}
}
