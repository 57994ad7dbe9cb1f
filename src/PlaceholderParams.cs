using UnityEngine;

public class PlaceholderParams
{
    /// <summary>
    /// An ID of 2 matches the text "{2}".
    /// </summary>
    public int PlaceholderID { get; set; } //placeholder istance on the text
    public string OverrideText { get; set; } //text that will replace placeholder
    /// <summary>
    /// Null means no color tag is added and the Text component color applies.
    /// </summary>
    public Color? TextColor { get; set; } //If has color don't override in Text Component
}
