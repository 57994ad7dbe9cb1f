/*
 * Builds and hides the jail/hospital info window view, then gives its presenter the building
 * behaviour stored earlier. SetBuildingBehaviour must therefore run before Init.
 */
using System;
public class JailHospitalInfoWindowController : BaseWindowController
{
	public JailHospitalInfoWindowPresenter Presenter { get; private set; }

	private IBuildingBehaviourController _buildingBehaviour;

	public override void Init()
	{
		_type = WindowType.JailHospitalInfoWindow;
		_presenter = CreateWindowView(_canvas, Type);
		_presenter.Hide();

		Presenter = _presenter as JailHospitalInfoWindowPresenter;

		// _buildingBehaviour is only set by SetBuildingBehaviour, so calling Init first hands the
		// presenter null.
		Presenter.SetBuildingPresenter(_buildingBehaviour);
		Presenter.Init();
	}

	public void SetBuildingBehaviour(IBuildingBehaviourController beh)
	{
		_buildingBehaviour = beh;
	}

	public JailHospitalInfoWindowController(WindowsPriority priority) : base(priority)
	{
	}
}
