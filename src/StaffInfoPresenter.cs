/*
 * Shows one staff row: an employee's name, avatar and stats, plus either the name of the building
 * they work in or a status button. SetEmployeeInfo fills the row and calls UpdateBuilding, which
 * uses UpdateReconButton to choose between the building label and the status button. The status is
 * read from a recon behaviour, or else from the employee controller's hospital and police lookups.
 * When the behaviour is a recon behaviour, state changes refresh the button. The Select and Search
 * buttons only raise events for the owning list. The status button opens either the recon window
 * or the jail/hospital window for the building cached by the last UpdateReconButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DependecyInjection;
using GameRolesBehaviourSystem;
using System.Linq;

public class StaffInfoPresenter : ViewPresenter
{
    #region Events

    public event Action<IEmployee> OnTapHumanFindEvent;

    public event Action<StaffInfoPresenter> OnTapHumanSelectEvent;

    #endregion
    #region Inner data

    [SerializeField]
    private Image _background;

    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Text _name;

    [SerializeField]
    private Text _srength;

    [SerializeField]
    private Text _intelligence;

    [SerializeField]
    private Text _speed;

    [SerializeField]
    private Text _charisma;

    [SerializeField]
    private Text _building;

    [SerializeField]
    private Text _reconButtonText;

    [SerializeField]
    private Image _buildingBorder;


    [SerializeField]
    private UIButtonPresenter _buttonSelect;

    [SerializeField]
    private UIButtonPresenter _buttonSearch;

    [SerializeField]
    private UIButtonPresenter _buttonRecon;

    [SerializeField]
    private GameObject _buildingParent;

    /// <summary>
    /// Set by UpdateReconButton when the human is found in a hospital or police building;
    /// OnReconInfoClick opens the window for this building.
    /// </summary>
    private IBuildingBehaviourController _currentJailHospitalBuilding;
    private IEmployee _employee;
    /// <summary>
    /// Kept so OnDestroy can remove the state-change handler added in SetEmployeeInfo.
    /// </summary>
    private GameRolesBehaviourSystem.CrewReconBehaviour _reconBeh;

    #endregion
    #region Properties

    public IEmployee Employee { get { return _employee; } }

    #endregion

    #region Unity api

    private void Awake()
    {
        // Both buttons are optional in the prefab; the matching event is simply never raised if
        // its button is missing.
        if (_buttonSelect != null)
        {
            _buttonSelect.Command().Clicked += OnHumanSelectClicked;
        }

        if (_buttonSearch != null)
        {
            _buttonSearch.Command().Clicked += OnHumanFindClicked;
        }
    }

    #endregion

    public void SetEnableBackground(bool enable)
    {
        _background.enabled = enable;
    }

    public void SetFindButtonVisible(bool visible)
    {
        _buttonSearch.gameObject.SetActive(visible);
    }

    public void SetEmployeeInfo(IEmployee employee)
    {
        if (employee == null)
            throw new ArgumentNullException("employee");
        // Both areas are hidden first; UpdateBuilding then turns on the one that applies.
        _buildingParent.SetActive(false);
        _buttonRecon.gameObject.SetActive(false);
        _employee = employee;
        var hum = _employee.Human;
        _name.text = hum.DisplayName;
        var p = hum.GetPresenter();
        var sprite = p.FullSizeAvatarSprite;
        // Without an avatar sprite, the image keeps its previous sprite.
        if (sprite != null)
        {
            _icon.sprite = sprite;
        }
        _srength.text = hum.Strength.Value.ToString();
        _intelligence.text = hum.Intelligence.Value.ToString();
        _speed.text = hum.Speed.Value.ToString();
        _charisma.text = hum.Charisma.Value.ToString();

        _buildingBorder.color = new Color(0, 0, 1);
        UpdateBuilding();
        // The click handler is attached only when the status button ended up visible, so rows
        // showing a building name get no handler.
        if (_buttonRecon.gameObject.activeSelf)
        {
            _buttonRecon.Command().Clicked += OnReconInfoClick;
        }

        // Only recon behaviours expose a state to watch; other behaviours get no live refresh.
        _reconBeh = this._employee.Human.Behaviour as CrewReconBehaviour;
        if (_reconBeh != null)
        {
            _reconBeh.TheState.Changed += Reconer_TheState_Changed;
        }
    }

    public void UpdateBuilding()
    {
        // UpdateReconButton has already set the button and the building area. Only the label needs
        // filling when it returns false.
        var recon = UpdateReconButton(_employee.Human);
        if (recon)
        {
            _buildingParent.SetActive(false);
            _buttonRecon.gameObject.SetActive(true);
        }
        else
        {
            // A human not found as staff in any city building is shown as "None".
            var b = ViewController.Instance.CityPresenter.GetBuildingWithStaff(_employee.Human);
            if (b == null)
            {
                _building.text = "None";
            }
            else
            {
                _building.text = b.DisplayName;
            }
        }
    }

    void Reconer_TheState_Changed()
    {
        UpdateReconButton(_employee.Human);
    }

    private void OnDestroy()
    {
        if (_reconBeh != null)
        {
            _reconBeh.TheState.Changed -= Reconer_TheState_Changed;
        }
    }

    private bool UpdateReconButton(IHuman human)
    {
        var beh = human.Behaviour as CrewReconBehaviour;
        // Resets the row to the building view; each branch that returns true switches to the
        // button view again.
        SetReconButtonActivity(String.Empty, false);
        if (beh != null)
        {
            var state = beh.TheState.Value;
            // Example: a recon in the Returned state shows "Returned". Any state not listed,
            // including PreMeeting, falls to "On a Mission".
            switch (state)
            {
                case CrewReconBehaviour.ReconStates.Returning:
                    {
                        SetReconButtonActivity("Returning");
                        break;
                    }
                case CrewReconBehaviour.ReconStates.Returned:
                    {
                        SetReconButtonActivity("Returned");
                        break;
                    }
                case CrewReconBehaviour.ReconStates.PreJail:
                    {
                        SetReconButtonActivity("In jail");
                        break;
                    }
                case CrewReconBehaviour.ReconStates.PreHospital:
                    {
                        SetReconButtonActivity("In hospital");
                        break;
                    }
                default:
                    {
                        SetReconButtonActivity("On a Mission");
                        break;
                    }
            }

            return true;
        }
        var employeeController = Game.Controller.User.Employees as EmployeesController;
        // Hospital is checked before police, so a human found in both shows "In hospital" and
        // caches the hospital building.
        var hospitalBehaviour = employeeController.GetHospitalBehaviour(human);
        if (hospitalBehaviour != null)
        {
            _currentJailHospitalBuilding = hospitalBehaviour;
            SetReconButtonActivity("In hospital");
            return true;
        }
        var policeBehaviour = employeeController.GetPoliceBehaviour(human);
        if (policeBehaviour != null)
        {
            _currentJailHospitalBuilding = policeBehaviour;
            SetReconButtonActivity("In jail");
            return true;
        }
        return false;
    }

    private void ShowJailHospitalWindow(IBuildingBehaviourController bbc)
    {
        // Reuses the pooled window when one exists, otherwise creates it.
        var w = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.JailHospitalInfoWindow) as JailHospitalInfoWindowController;
        if (w == null)
        {
            w = new JailHospitalInfoWindowController(WindowsPriority.MiddlePriority);
        }

        w.SetBuildingBehaviour(bbc);
        w.Init();
        // An already open window is hidden first so that ShowWindow displays it again with the new
        // building.
        if (MonoSingleton<WindowsPool>.Instance.ActiveWindows.Contains(w))
        {
            MonoSingleton<WindowsPool>.Instance.HideWindow(w);
        }

        // Hides every other window except the debug window before showing this one.
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptTypes(WindowType.DebugInfoWindow);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(w);
    }

    private void SetReconButtonActivity(string btnText, bool state = true)
    {
        _reconButtonText.text = btnText;

        // The status button and the building area are mutually exclusive: showing one hides the
        // other.
        _buttonRecon.gameObject.SetActive(state);
        _buildingParent.SetActive(!state);
    }

    private void OnHumanFindClicked(ViewPresenter presenter)
    {
        if(OnTapHumanFindEvent != null)
        OnTapHumanFindEvent(_employee);
    }

    private void OnHumanSelectClicked(ViewPresenter presenter)
    {
        if (OnTapHumanSelectEvent != null)
            OnTapHumanSelectEvent(this);
    }

    private void OnReconInfoClick(ViewPresenter vp)
    {
        var beh = _employee.Human.Behaviour as CrewReconBehaviour;
        if (beh != null)
        {
            ShowReconWindow();
        }
        else if (_employee.Human.Behaviour is PatientBehaviour || _employee.Human.Behaviour is PrisonerBehaviour)
        {
            // Shows the find hint only while the human is still in a jail or hospital; the window
            // opens either way.
            if (IsHumanInJailHospital(_employee.Human))
            {
                Game.Controller.FindHumanHint(_employee.Human, false, false, false);
            }
            // Uses the building cached by the last UpdateReconButton call that found a hospital or
            // police behaviour.
            ShowJailHospitalWindow(this._currentJailHospitalBuilding);
        }
        else
        {
            Debug.LogError("Unmanaged state!");
        }
    }

    private void ShowReconWindow()
    {

        var reconWindowPrsnter = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ReconWindow) as ReconWindowController;

        if (reconWindowPrsnter == null)
        {
            reconWindowPrsnter = new ReconWindowController(WindowsPriority.MiddlePriority);
            // Init runs only for a newly created controller; a pooled one is reused as is.
            reconWindowPrsnter.Init();
        }
        reconWindowPrsnter.SelectHuman(_employee.Human.GetPresenter());
        reconWindowPrsnter.InitHuman(_employee.Human.GetPresenter());
        MonoSingleton<WindowsPool>.Instance.ShowWindow(reconWindowPrsnter);

        // Runs after ShowWindow so the recon window counts as the current one and stays open.
        MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
    }

    private bool IsHumanInJailHospital(IHuman human)
    {
        CrewReconBehaviour beh = human.Behaviour as CrewReconBehaviour;
        // Resets the row to the building view as a side effect, the same way UpdateReconButton
        // does.
        SetReconButtonActivity(String.Empty, false);
        if (beh != null)
        {
            CrewReconBehaviour.ReconStates state = beh.TheState.Value;
            // True for the recon states PreHospital and PreMeeting, or when a hospital or police
            // behaviour is found for the human.
            if (state == CrewReconBehaviour.ReconStates.PreHospital || state == CrewReconBehaviour.ReconStates.PreMeeting)
            {
                return true;
            }
        }
        var employeeController = Game.Controller.User.Employees as EmployeesController;
        var hospitalBehaviour = employeeController.GetHospitalBehaviour(human);
        if (hospitalBehaviour != null)
        {
            return true;
        }

        var policeBehaviour = employeeController.GetPoliceBehaviour(human);
        if (policeBehaviour != null)
        {
            return true;
        }
        return false;
    }
}
