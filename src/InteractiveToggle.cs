using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab toggle with a label and a value of its own. Its events fire when it is turned on.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class InteractiveToggle : MonoBehaviour
{
    [SerializeField] private UILabelPresenter _toggleText;

    private Toggle _toggle;

    public event Action<InteractiveToggle> OnInteractiveToggleValueChangedEvent;
    public event Action<Toggle> OnToggleValueChangedEvent;

    public object RawData { get; set; }

    public UILabelPresenter ToggleText
    {
        get { return _toggleText; }
    }

    public Toggle Toggle
    {
        get
        {
            if (_toggle == null)
            {
                _toggle = GetComponent<Toggle>();
            }
            return _toggle;
        }
    }

    /// <summary>
    /// Safe to call again: the toggle is listened to once.
    /// </summary>
    public void Init()
    {
        Toggle.onValueChanged.RemoveListener(Toggle_ValueChanged);
        Toggle.onValueChanged.AddListener(Toggle_ValueChanged);
    }

    private void Toggle_ValueChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        if (OnToggleValueChangedEvent != null)
        {
            OnToggleValueChangedEvent(Toggle);
        }
        if (OnInteractiveToggleValueChangedEvent != null)
        {
            OnInteractiveToggleValueChangedEvent(this);
        }
    }
}
