using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class UIInputFieldPresenter : ViewPresenter
{
    private InputField _inputField;

    public string Text
    {
        get
        {
            return _inputField.text;
        }
        set
        {
            _inputField.text = value;
        }
    }

    /// <summary>
    /// The field is only filled in Start. Using Text earlier throws a NullReferenceException.
    /// </summary>
    void Start()
    {
        _inputField = GetComponent<InputField>();
    }
}
