/*
 * Holds scene references for a radio panel: a serializable group of a panel transform and three
 * staff waypoints, set in the Inspector, and a component exposing them with a controller that
 * stays null until Init assigns it.
 */
using System;
using UnityEngine;

[Serializable]
public class RadioPanelPlacesInfo
{
	[SerializeField] private Transform _panelPosition;
	[SerializeField] private Waypoint _idleStaffWaypoint;
	[SerializeField] private Waypoint _panelStaffWaypoint;
	[SerializeField] private Waypoint _deskWaypoint;

	public Transform PanelPosition => _panelPosition;
	public Waypoint IdleStaffWaypoint => _idleStaffWaypoint;
	public Waypoint PanelStaffWaypoint => _panelStaffWaypoint;
	/// <summary>
	/// Exposes the _deskWaypoint field under the name DeskStaffWaypoint.
	/// </summary>
	public Waypoint DeskStaffWaypoint => _deskWaypoint;
}

public class RadioPanelPresenter : MonoBehaviour
{
	[SerializeField] private RadioPanelPlacesInfo _radioPanelPlacesInfo;
	public IRadioPanelController Controller { get; private set; }
	public RadioPanelPlacesInfo RadioPanelPlacesInfo => _radioPanelPlacesInfo;

	/// <summary>
	/// Calling Init again replaces the stored controller.
	/// </summary>
	public void Init(IRadioPanelController controller)
	{
		this.Controller = controller;
	}
}
