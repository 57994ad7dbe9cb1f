using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller for Panel Containing a Set of Views.
/// </summary>
public abstract class RootPanelController : MonoBehaviour
{
    /// <summary>
    /// Current level of controller state.
    /// </summary>
    private int _state = 0;

    /// <summary>
    /// Max level of controller state.
    /// </summary>
    protected int _maxState = 0;

    /// <summary>
    /// The panels.
    /// </summary>
    [SerializeField]
    protected List<ViewPresenter> _defaultStateVisiblePanels = new List<ViewPresenter>();

    /// <summary>
    /// Current level of the controller state.
    /// </summary>
    /// <value>Value of <see cref="_state"/>.</value>
    public int State
    {
        get
        {
            return _state;
        }
    }

    /// <summary>
    /// Specifies whether or not mouse inputs are enabled.
    /// </summary>
    /// <value><c>true</c> if the input is enabled; otherwise, <c>false</c>.</value>
    public bool InputEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // States 0 and 1 are allowed. Only state 0 has panels here, so state 1 shows nothing
        // unless GetVisiblePanelsByState is overridden.
        _maxState = 1;
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="state">State.</param>
    public void SetState(int state)
    {
        // A state out of range is ignored without notice. The current state's panels are hidden
        // before the new ones are shown.
        if (state >= 0 && state <= _maxState)
        {
            HidePanels(GetVisiblePanelsByState(State));
            _state = state;
            ShowPanels(GetVisiblePanelsByState(State));
        }
    }

    /// <summary>
    /// Hides panels, which state is equals 0 (default)
    /// </summary>
    public virtual void HideAllPanels()
    {
        // Hides the state 0 list whatever the current state is.
        HidePanels(_defaultStateVisiblePanels);
    }

    /// <summary>
    /// Shows the panels.
    /// </summary>
    protected void ShowPanels(List<ViewPresenter> panels)
    {
        if (panels != null)
        {
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Show();
            }
        }
    }

    /// <summary>
    /// Hides the panels.
    /// </summary>
    protected void HidePanels(List<ViewPresenter> panels)
    {
        if (panels != null)
        {
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].Hide();
            }
        }
    }

    /// <summary>
    /// Returns the list of panels by state.
    /// </summary>
    /// <returns>The list of panels by state.</returns>
    protected virtual List<ViewPresenter> GetVisiblePanelsByState(int state)
    {
        if (state >= 0 && state <= _maxState)
        {
            switch (state)
            {
                case 0:
                    {
                        return _defaultStateVisiblePanels;
                    }
            }
        }

        // Null means no panels; ShowPanels and HidePanels treat it as an empty list.
        return null;
    }
}
