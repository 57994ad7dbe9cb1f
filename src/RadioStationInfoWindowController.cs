/*
 * Builds the radio station info window and at once fills it from a building presenter, keeping
 * that presenter in a public read-only property.
 */
using System;
public class RadioStationInfoWindowController : BaseWindowController
{
	public BuildingPresenter buildingPresenter
	{
		get;
		private set;
	}

	private RadioStationInfoWindowPresenter _buildingInfoWindowPresenter;

	public void Init(BuildingPresenter buildingPresenter)
	{
		_type = WindowType.RadioStationInfoWindow;
		_presenter = CreateWindowView(_canvas, Type);
		// A direct cast, so a view of another type throws InvalidCastException here instead of
		// yielding null.
		_buildingInfoWindowPresenter = (RadioStationInfoWindowPresenter)_presenter;
		_buildingInfoWindowPresenter.Init();
		UpdateData(buildingPresenter);
	}

	private void UpdateData(BuildingPresenter buildingPresenter)
	{
		this.buildingPresenter = buildingPresenter;
		// The property is set before the view is refreshed, so it matches what the window shows.
		_buildingInfoWindowPresenter.UpdateBuiding(buildingPresenter);
	}
}
