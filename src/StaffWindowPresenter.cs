/*
 * Lists the user's employees as StaffInfoPresenter rows in a scroll view, ordered by the
 * comparison of the one enabled sort button. Show, a sort-button click and collection changes all
 * go through UpdateData. UpdateData sorts, destroys and rebuilds every row, then refreshes the
 * selection. When a building presenter is set, tapping a Crew or Staff row selects it and shows a
 * use/remove panel beside it. Use assigns the employee to _staffSlot, replacing the current
 * occupant after a confirmation. Remove takes the employee out of the building they work in.
 * Scrolling is watched in Update, and any movement within the delta range drops the selection.
 * Init must run before Show, because Show and Update read _employees and _scrollRectTransform that
 * Init sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using DependecyInjection;
using UnityEngine;
using UnityEngine.UI;

public class StaffWindowPresenter : UIDataViewPresenter
{
    [SerializeField]
    private GameObject _staffInfoPresenterPrefab;

    [SerializeField]
    private GameObject _container;

    [SerializeField]
    private CustomUiScrollView _customUiScrollView;

    [SerializeField]
    private Text _employeesCount;

    [SerializeField]
    private UILabelPresenter _filterOptions;

    [SerializeField]
    private SortButtonPresenter[] _sortButtons;

    [SerializeField]
    private UIButtonPresenter _buttonUse;
    [SerializeField]
    private UIButtonPresenter _buttonRemove;

    [Header("Use Remove Buttons"), SerializeField]
    private BaseUseRemovePanelPresenter _usePanelPresenter;


    /// <summary>
    /// Scroll movement per frame below this is ignored, so it keeps the selection.
    /// </summary>
    [SerializeField]
    private float _minDelta = 0.025f;

    /// <summary>
    /// Scroll movement per frame above this is ignored too, so large jumps keep the selection.
    /// </summary>
    [SerializeField]
    private float _maxDelta = 50f;

    private List<StaffInfoPresenter> _staffPresenters = new List<StaffInfoPresenter>();

    private IObservableReadonlyCollection<IEmployee> _employees;
    private IEmployeesController _employeesController;

    /// <summary>
    /// Comparison of the enabled sort button; null leaves employees in collection order.
    /// </summary>
    private Comparison<object> _activeSorting;

    private List<IEmployee> _sortedEmployees;

    /// <summary>
    /// Sortable snapshots of the employees; the sorted order is mapped back into _sortedEmployees
    /// by name.
    /// </summary>
    private List<EmployeeInfo> _sortedEmployeesInfo;

    private StaffInfoPresenter _selectedStaffInfoPresenter;

    /// <summary>
    /// Carries the selection across a rebuild, because UpdateListView destroys the row objects.
    /// </summary>
    private IEmployee _selectedEmployee;

    private BuildingPresenter _buildingPresenter;

    private Transform _scrollRectTransform;

    private Vector3 _prevScrollRectPosition;

    /// <summary>
    /// Building staff slot that Use fills and whose occupant is replaced after confirmation.
    /// </summary>
    private int _staffSlot;

    /// <summary>
    /// Id of the pending panel-position callback; 0 means none is scheduled.
    /// </summary>
    private uint _schedularId;

#region Properties

    public IEnumerable<StaffInfoPresenter> StaffPresenters { get { return _staffPresenters; } }

#endregion

#region Unity API

    public override void Init()
    {
        _employeesController = Game.Controller.User.Employees;
        _employees = _employeesController.Employees;
        if (_employees != null)
        {
            _employees.CollectionChanged += UpdateData;
        }

        if (_employeesController != null)
        {
            // Detaching first keeps repeated Init calls from binding the handler more than once.
            _employeesController.TeamSize.Detach(UpdateMaxEmployeesCount);
        }
        _employeesController.TeamSize.Bind(UpdateMaxEmployeesCount);

        _buttonUse.Command().Clicked += OnHumanUseClicked;
        _buttonRemove.Command().Clicked += OnHumanRemoveClicked;

        // The scroll content's transform; Update watches it for scroll movement.
        _scrollRectTransform = _customUiScrollView.GetComponent<ScrollRect>().content;
    }

#endregion

    public void SetBuildingPresenter(BuildingPresenter buildingPresenter)
    {
        _buildingPresenter = buildingPresenter;

        if (_buildingPresenter)
        {
            // Changes to the building's staff also rebuild the list; Hide removes this
            // subscription.
            _buildingPresenter.Controller.Staff.CollectionChanged += UpdateData;
        }

        // Refreshes Find button visibility, because rows show Find only when no building is set.
        UpdateSelection();
    }

    public void SetStaffSlot(int slot)
    {
        _staffSlot = slot;
    }

    public override void Show()
    {
        base.Show();

        var labelUpdated = false;
        // The first enabled button supplies the sorting and every later button is disabled.
        // Example: buttons [off, on, on] select the second button and turn the third off.
        foreach (var sortBtn in _sortButtons)
        {
            sortBtn.Show();
            sortBtn.OnClick += SortButton_OnClick;
            if (sortBtn.Enabled && !labelUpdated)
            {
                labelUpdated = true;
                _activeSorting = sortBtn.GetSortingHandler();
            }
            else
            {
                sortBtn.Enabled = false;
            }
        }

        _usePanelPresenter.Hide();
        _buttonUse.Hide();
        _buttonRemove.Hide();

        // Every Show starts with nothing selected and the panel hidden.
        _selectedStaffInfoPresenter = null;

        UpdateData(_employees);
    }

    public override void Hide()
    {
        base.Hide();

        foreach (var sortBtn in _sortButtons)
        {
            sortBtn.Hide();
            sortBtn.OnClick -= SortButton_OnClick;
        }

        if (_buildingPresenter)
        {
            _buildingPresenter.Controller.Staff.CollectionChanged -= UpdateData;
        }

        // The employees-collection subscription from Init is kept across Hide.
        UnsubscibeFromButtonsEvents();
    }

    private void SubscibeOnButtonsEvents()
    {
        for(var i = 0; i < _staffPresenters.Count; i++)
        {
            _staffPresenters[i].OnTapHumanFindEvent += HandleOnTapHumanFindButton;
            _staffPresenters[i].OnTapHumanSelectEvent += HandleOnTapHumanSelectButton;
        }
    }

    private void UnsubscibeFromButtonsEvents()
    {
        for (var i = 0; i < _staffPresenters.Count; i++)
        {
            _staffPresenters[i].OnTapHumanFindEvent -= HandleOnTapHumanFindButton;
            _staffPresenters[i].OnTapHumanSelectEvent -= HandleOnTapHumanSelectButton;
        }
    }

    private void Update()
    {
        // Unity sets hasChanged when the transform moves; it is cleared here so each movement is
        // read once.
        if (_scrollRectTransform.hasChanged)
        {
            _scrollRectTransform.hasChanged = false;
            var delta = _scrollRectTransform.position - _prevScrollRectPosition;
            HandleOnSlotTransformChanged(delta);
            _prevScrollRectPosition = _scrollRectTransform.position;
        }
    }
#region Events handler methods

    private void SortButton_OnClick(SortButtonPresenter sortButton    , Comparison<object> compareHandler)
    {
        foreach (var btn in _sortButtons)
        {
            // Leaves only the clicked button enabled.
            if (btn.Enabled && btn != sortButton)
            {
                btn.Enabled = false;
            }
        }

        _filterOptions.SetText(sortButton.FilterName.ToString());
        _activeSorting = compareHandler;
        // Clears the selection before the rebuild, so the rows come back without a panel.
        _selectedStaffInfoPresenter = null;

        UpdateData(_employees);
    }

    #endregion

    private void UpdateData(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The event arguments are not used; the whole list is rebuilt from _employees.
        UpdateData(_employees);
    }

    private void UpdateData(IEnumerable<IEmployee> employees)
    {
        SortEmployeesList(employees);
        UpdateListView();        
        UpdateSelection();
    }

    private void UpdateListView()
    {
        var humanIndex = 0;

        UnsubscibeFromButtonsEvents();

        // Unity's bool conversion treats a destroyed row as null, so a stale selection is dropped.
        _selectedEmployee = _selectedStaffInfoPresenter ? _selectedStaffInfoPresenter.Employee : null;
        _selectedStaffInfoPresenter = null;

        for (var i = _container.transform.childCount - 1; i >= 0; i--)
        {
            // Every existing child row is destroyed; the whole list is rebuilt rather than
            // updated.
            Destroy(_container.transform.GetChild(i).gameObject);
        }

        _staffPresenters.Clear();

        foreach (var employee in _sortedEmployees)
        {
            var newItem = _customUiScrollView.AddScrollElement(_staffInfoPresenterPrefab, null);
            var staffInfoPresenter = newItem.transform.GetComponent<StaffInfoPresenter>();
            staffInfoPresenter.SetEmployeeInfo(employee);

            if (_selectedEmployee == employee)
            {
                _selectedStaffInfoPresenter = staffInfoPresenter;
            }

            // Rows alternate backgrounds: indices 0, 2, 4 show it and odd ones don't.
            staffInfoPresenter.SetEnableBackground(humanIndex % 2 == 0);
            staffInfoPresenter.transform.SetParent(_container.transform);
            staffInfoPresenter.transform.localScale = Vector3.one;

            humanIndex++;

            _staffPresenters.Add(staffInfoPresenter);
        }

        SubscibeOnButtonsEvents();

        // humanIndex now equals the number of rows; for example, 3 rows with a team size of 5 show
        // "3/5".
        SetEmployeesCount(_employeesController.MaxTeamSize.Value,humanIndex);
        _usePanelPresenter.Hide();
        // Waits two frame-times before placing the panel, presumably once the new rows are laid
        // out. A callback already pending is not scheduled again.
        if(_schedularId == 0) _schedularId = Director.Instance.Scheduler.Schedule(UpdateUsePanelPosition, Time.deltaTime*2);
    }

    private void UpdateUsePanelPosition()
    {
        _schedularId = 0;
        if(_selectedStaffInfoPresenter != null)
            HandleOnTapHumanSelectButton(_selectedStaffInfoPresenter);
    }

    private void SetEmployeesCount(int maxEmployeesCount, int currentEmployeesCount)
    {
        // Formats the label as current/max.
        _employeesCount.text = string.Format("{0}/{1}", currentEmployeesCount.ToString(), maxEmployeesCount.ToString());
    }

    private void UpdateListBuildingsDescription()
    {
        for (var i = 0; i < _staffPresenters.Count; i++)
        {
            // Refreshes the building label or status button on each row after an assignment or
            // removal.
            _staffPresenters[i].UpdateBuilding();
        }
    }

    private void OnHumanUseClicked(ViewPresenter presenter)
    {
        // A free slot is filled directly. An occupied slot first asks to remove its occupant.
        if (_buildingPresenter.IsStaffPointFree(_staffSlot))
        {
            AssignNewEmployee();
            ShowUseRemoveButton();
        }
        else
        {
            var alertText = "Warning";
            var descriptionText = "Do you want to remove current crew member from the building?";

            var alertWindowController = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);

            var buttonType = BaseAlertController.AlertType.BtnSureNo;
            alertWindowController.ShowAlert(alertText, descriptionText, OnAgreeRemoveStaffFromCurrentBuilding, null, buttonType);
        }
    }

    private void OnHumanRemoveClicked(ViewPresenter presenter)
    {
        var alertText = "Warning";
        var descriptionText = "Do you want to remove current crew member from the building?";

        var alertWindowController = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);

        var buttonType = BaseAlertController.AlertType.BtnSureNo;
        alertWindowController.ShowAlert(alertText, descriptionText, OnAgreeRemoveStaffFromOtherBuilding, null, buttonType);
    }

    private void HandleOnTapHumanFindButton(IEmployee employee)
    {
        // The window is closed so the hint in the city can be seen.
        Hide();
        Game.Controller.FindHumanHint(employee.Human, true,true,true);
    }

    private void HandleOnTapHumanSelectButton(StaffInfoPresenter staffInfoPresenter)
    {
        if (_buildingPresenter)
        {
            // Only Crew and Staff posts can be selected, and only when the list belongs to a
            // building.
            if (staffInfoPresenter.Employee.Human.Post.Value == HumanCharacteristic.Post.Crew ||
                staffInfoPresenter.Employee.Human.Post.Value == HumanCharacteristic.Post.Staff)

            {
                _selectedStaffInfoPresenter = staffInfoPresenter;
                _selectedEmployee = _selectedStaffInfoPresenter.Employee;
                _usePanelPresenter.AttachToRectTransform(_selectedStaffInfoPresenter.GetComponent<RectTransform>());
                ShowUseRemoveButton();
                UpdateSelection();
            }
        }
    }

    private void UpdateSelection()
    {
        for (var i = 0; i < _staffPresenters.Count; i++)
        {
            // Find buttons appear only in the general list without a building.
            _staffPresenters[i].SetFindButtonVisible(_buildingPresenter == null);
        }

        ShowUseRemoveButton();
        // With the default _minDelta of 0.025, a zero delta falls outside the range and keeps the
        // selection.
        HandleOnSlotTransformChanged(Vector3.zero);
    }

    private void AssignNewEmployee()
    {
        // Uses the selected row's employee and the configured slot.
        _buildingPresenter.Controller.AddEmployee(_selectedStaffInfoPresenter.Employee, _staffSlot);
        UpdateListBuildingsDescription();  
    }

#region Alert button action methods

    private void OnAgreeRemoveStaffFromCurrentBuilding()
    {
        // Takes the current occupant of _staffSlot out before the selected employee is assigned to
        // it.
        var currentEmployee = _buildingPresenter.Controller.Staff[_staffSlot];
        _buildingPresenter.Controller.RemoveEmployee(currentEmployee);
        AssignNewEmployee();
        UpdateListBuildingsDescription();
        ShowUseRemoveButton();
    }

    private void OnAgreeRemoveStaffFromOtherBuilding()
    {
        // Removes the selected employee from whichever building currently has them as staff.
        var building = ViewController.Instance.CityPresenter.GetBuildingWithStaff(_selectedStaffInfoPresenter.Employee.Human);
        building.RemoveEmployee(_selectedStaffInfoPresenter.Employee);
        UpdateListBuildingsDescription();
        ShowUseRemoveButton();
    }

#endregion

    private void ShowUseRemoveButton()
    {
        if (_selectedStaffInfoPresenter != null &&
            _selectedStaffInfoPresenter.Employee != null)
        {
            var isSlotItemInContentRect = CheckIsSlotItemInContentRect();
            var employeeController = DependencyResolver<IEmployeesController>.Resolve(); 
            var employee = _selectedStaffInfoPresenter.Employee;

            // When the row is outside the visible content or the employee cannot attach, the view
            // scrolls to the row and the panel is attached to it again.
            if (!isSlotItemInContentRect ||
                !employeeController.CanAttach(employee))
            {
                var rectTr = _selectedStaffInfoPresenter.transform.GetComponent<RectTransform>();
                if (rectTr != null)
                {
                    _customUiScrollView.MoveToElement(rectTr, 0.45f);
                    _usePanelPresenter.AttachToRectTransform(_selectedStaffInfoPresenter.GetComponent<RectTransform>());
                    // Clears the flag set so far, so Update does not treat this move as a user
                    // scroll that hides the panel.
                    _scrollRectTransform.hasChanged = false;
                }
            }

            _usePanelPresenter.Show();
            var building = ViewController.Instance.CityPresenter.GetBuildingWithStaff(_selectedStaffInfoPresenter.Employee.Human);

            // Use is offered only for an employee not working in any building; otherwise Remove is
            // offered.
            if (building == null)
            {
                _buttonUse.Show();
                _buttonRemove.Hide();
            }
            else
            {
                _buttonRemove.Show();
                _buttonUse.Hide();
            }
        }
        else
        {
            _usePanelPresenter.Hide();
        }
    }

    private bool CheckIsSlotItemInContentRect()
    {
        // A row without a RectTransform counts as outside the visible content.
        var rectTr = _selectedStaffInfoPresenter.transform.GetComponent<RectTransform>();
        if (rectTr == null)
        {
            return false;
        }

        var isSlotItemInContentRect = _customUiScrollView.CheckIsItemInContentRect(rectTr, true, 0.45f, false);
        return isSlotItemInContentRect;
    }

    private void HandleOnSlotTransformChanged(Vector3 delta)
    {
        var magnitude = delta.magnitude;
        // Example: a 10-unit move between frames lies within [0.025, 50], so the panel hides and
        // the selection is cleared. A 100-unit jump is ignored.
        if (magnitude >= _minDelta && magnitude <= _maxDelta)
        {
            _usePanelPresenter.Hide();
            _selectedStaffInfoPresenter = null;
        }
    }


    private void UpdateMaxEmployeesCount(int newValue)
    {
        // The passed value is not used; the label is refreshed from MaxTeamSize and the current
        // employee count.
        SetEmployeesCount(_employeesController.MaxTeamSize.Value, _employees.Count);
    }

    private void SortEmployeesList(IEnumerable<IEmployee> employees)
        {
            // Both lists are reused across calls and cleared, rather than reallocated.
            _sortedEmployees = _sortedEmployees ?? new List<IEmployee>();
            _sortedEmployees.Clear();

            _sortedEmployeesInfo = _sortedEmployeesInfo ?? new List<EmployeeInfo>();
            _sortedEmployeesInfo.Clear();

            foreach (var emp in employees)
            {
                var newEmp = EmployeeInfo.Create(emp.Human);
                _sortedEmployeesInfo.Add(newEmp);
            }

            if (_activeSorting != null)
            {
                // Sorts the snapshots with the button's comparison, which takes them as objects.
                _sortedEmployeesInfo.Sort((emp1, emp2) => _activeSorting(emp1, emp2));
            }

            // Maps the sorted snapshots back to employees by matching Name to DisplayName. Already
            // added employees are skipped, so two employees with the same name map to successive
            // entries in collection order. Example: sorted names [B, A] give [employee B, employee
            // A]. A snapshot with no matching name is dropped, and the lookup is quadratic in the
            // employee count.
            for (var i = 0; i < _sortedEmployeesInfo.Count; i++)
            {
                foreach (var employee in employees)
                {
                    if (_sortedEmployeesInfo[i].Name.Equals(employee.Human.DisplayName) && !_sortedEmployees.Contains(employee))
                    {
                        _sortedEmployees.Add(employee);
                        break;
                    }
                }
            }
        }
    }
