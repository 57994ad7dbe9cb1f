/*
 * Road connection with zero weight whose UseRoad does nothing, so no timer starts.
 */
using System;
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;

[Serializable]
public class SimpleConnection : RoadConnection
{
	public SimpleConnection(CrossRoad toCrossRoad)
	{
		_toCrossRoad = toCrossRoad;
		_weight = 0;
	}

	public override void UseRoad()
	{
	}
}
