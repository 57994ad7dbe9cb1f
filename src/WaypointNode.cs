/*
 * Groups waypoints under one node and numbers them in Awake. The node takes the next global node
 * ID. Each listed waypoint, in array order, gets that node ID, a point ID from a fresh generator
 * (0, 1, 2…) and the offset.
 */
using UnityEngine;
using GameConstants;

public class WaypointNode : MonoBehaviour
{
  [SerializeField]
  private WaypointType _type;
  [SerializeField]
  private Waypoint[] _waypoints;
  [SerializeField]
  private WaypointNode[] _nearNodes;

  public WaypointType Type 
  { 
    get { return _type; }
    set { _type = value; } 
  }

  public Waypoint[] Waypoints
  {
    get { return _waypoints; }
  }

  public WaypointNode[] NearNodes
  {
    get { return _nearNodes; }
  }

  public int NodeID
  {
    get { return _nodeID; }
  }

  private WaypointIDGenerator _generator;
  public int _nodeID;

  void Awake()
  {
    _generator = new WaypointIDGenerator();
    // The counter is static, so node IDs depend on the order in which nodes run Awake.
    _nodeID = WaypointIDGenerator.GetWaypointNodeID();

    // With no waypoint array assigned, numbering is skipped and only the node ID is taken.
    if (_waypoints != null)
    {
      for (int i = 0; i < _waypoints.Length; i++)
      {
        _waypoints[i].UpdateID(_nodeID, _generator.GetWaypointID(),_generator.GetWaypointNodeOffset());
      }
    }
  }
}
