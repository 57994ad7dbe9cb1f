/*
 * State with no fields; CreateEmpty returns a new instance.
 */
using JsonProperty = PlayFab.Json.JsonPropertyAttribute;
using JsonIgnore = PlayFab.Json.JsonIgnoreAttribute;

public class RadioPanelState
{
	public static RadioPanelState CreateEmpty()
	{
		return new RadioPanelState();
	}
}
