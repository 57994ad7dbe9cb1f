using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UITogglePresenter : ViewPresenter, IUIToggleCommandReceiver
{
    private UIToggleCommand _command;
    /// <summary>
    /// Starts true whatever the Toggle's initial isOn is. The setter also compares with the Toggle's
    /// isOn, so the Toggle is kept in step with this value.
    /// </summary>
    private bool _isSelected = true;

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            if (value != _isSelected || value != GetComponent<Toggle>().isOn)
            {
                _isSelected = value;
                   
                // Setting isOn raises onValueChanged, so OnToggled also notifies the command for
                // changes made from code.
                GetComponent<Toggle>().isOn = _isSelected;
            }
        }
    }

    public UIToggleCommand Command()
    {
        if (_command == null)
        {
            _command = new UIToggleCommand();
        }

        return _command;
    }

    void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(OnToggled);
    }

    private void OnToggled(bool isSelected)
    {
        _isSelected = isSelected;

        // Changes are only forwarded once Command() has created the command.
        if (_command != null)
        {
            _command.OnToggled(_isSelected);
        }
    }
}
