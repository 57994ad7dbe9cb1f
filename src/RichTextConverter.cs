/*
 * Builds a Unity rich-text string by replacing each "{id}" token with the placeholder's text,
 * wrapped in a color tag when a color is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RichTextConverter
{
    /// <summary>
    /// Placeholders are applied in list order, and every occurrence of a token is replaced. A later
    /// token can also match text inserted by an earlier one.
    /// </summary>
    public static string ConvertToRichText(string baseText,List<PlaceholderParams> placeholders)
    {
        string text = baseText;
        foreach (PlaceholderParams param in placeholders)
        {
            string newText = ConvertToRichText(param);
            string key = "{" + param.PlaceholderID.ToString() + "}";
            text = text.Replace(key, newText);
        }
        return text;
    }

    public static string ConvertToRichText(PlaceholderParams placeholder)
    {
	    string result = string.Empty;
	    bool hasColor = placeholder.TextColor.HasValue;
        // The cast to Color32 turns the 0..1 float channels into 0..255 bytes before they are
        // turned into hex.
        if (hasColor) result += "<color=#" + ColorToHex((Color32) placeholder.TextColor.Value) + ">";
        result += placeholder.OverrideText;
        if (hasColor) result += "</color>";
        return result;
    }

    private static string ColorToHex(Color32 color)
    {
        // Gives RRGGBBAA in two-digit uppercase hex. For example, opaque red (255,0,0,255) becomes
        // FF0000FF.
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
        return hex;
    }
}
