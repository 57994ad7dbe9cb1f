/*
 * Hands out sequential IDs. Node IDs come from a static counter shared by every instance, point
 * IDs come from a per-instance counter starting at 0, and the offset is always 1000.
 */
using UnityEngine;

public class WaypointIDGenerator
{
  private const int _nodeOffset = 1000;
  private int _nextPointID;
  private static int _nextNodeID = 0;

  public WaypointIDGenerator() { }

  public static int GetWaypointNodeID()
  {
    int result = _nextNodeID;
    _nextNodeID++;

    return result;
  }

  public int GetWaypointID()
  {
    int result = _nextPointID;
    _nextPointID++;

    return result;
  }

  public int GetWaypointNodeOffset()
  {
    return _nodeOffset;
  }
}
