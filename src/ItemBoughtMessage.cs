/*
 * A message that carries what was bought: its kind (item, outfit or equipment) and its item id.
 */
using Core.Messaging;

public class ItemBoughtMessage : MessageBase
{
    public enum eType
    {
        Item,
        Outfit,
        Equipment
    }

    public ItemBoughtMessage(eType type, string itemId)
    {
        Type = type;
        ItemId = itemId;
    }

    /// <summary>
    /// Both properties have public setters, so any code holding the message can change them.
    /// </summary>
    public eType Type { get; set; }
    public string ItemId { get; set; }
}
