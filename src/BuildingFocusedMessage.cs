/*
 * Message carrying the id of a building that gained focus.
 */
using Core.Messaging;

public class BuildingFocusedMessage : MessageBase
{
    public BuildingFocusedMessage(string id)
    {
        Id = id;
    }

    public string Id { get; set; }
}
