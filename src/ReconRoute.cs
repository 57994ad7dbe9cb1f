/*
 * Holds an inspector-filled list of waypoints and exposes it as an enumerable that ReconPresenter
 * indexes into its route tree.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReconRoute : MonoBehaviour
{
    [SerializeField]
    private List<Waypoint> _waypoints;

    public IEnumerable<Waypoint> Waypoints { get { return _waypoints; } }

    [ContextMenu("UpdateState")]
    public void UpdateState()
    {
    }
}
