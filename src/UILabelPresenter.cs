using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UILabelPresenter : ViewPresenter
{
    [SerializeField]
    private Text _label;

    /// <summary>
    /// Set text
    /// </summary>
    /// <param name="text">text</param>
    public bool SetText(string text, bool isUpperCase = false)
    {
        if (_label == null)
        {
            return false;
        }

        // Returns false only when no label is assigned. Upper-casing uses the current culture and
        // throws on null text.
        _label.text = isUpperCase ? text.ToUpper() : text;
        
        return true;
    }

    /// <summary>
    /// Get text
    /// </summary>
    /// <returns>text</returns>
    public string GetText()
    {
        // Unlike SetText, this method and SetTextColor expect _label to be assigned.
        return _label.text;
    }

    /// <summary>
    /// Set text color
    /// </summary>
    /// <param name="color">color</param>
    public void SetTextColor(Color color)
    {
        _label.color = color;
    }
}
