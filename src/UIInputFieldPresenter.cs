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
    /// The field is filled in Awake, so Text can be used right after instantiation.
    /// </summary>
    void Awake()
    {
        _inputField = GetComponent<InputField>();
    }
}
