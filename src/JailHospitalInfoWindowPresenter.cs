/*
 * Lists the humans held in a hospital or jail as scrollable rows, one JailHospitalInfoPresenter
 * each, with sort buttons and a pay panel attached to the selected row. SetBuildingPresenter has
 * to run before Init. Init binds the Humans collection of the city's building of the same type,
 * and every change refreshes the list and the counter. Each refresh goes through UpdateData: sort,
 * rebuild all rows, then reapply the selection. Update watches the scroll content's position and
 * drops the selection when it moves. A short scheduled call reattaches the pay panel to the
 * rebuilt selected row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class JailHospitalInfoWindowPresenter : UIDataViewPresenter
{
    [SerializeField]
    GameObject _jailHospitalInfoPresenterPrefab;
    [SerializeField]
    GameObject _container;
    [SerializeField]
    CustomUiScrollView _customUiScrollView;
    [SerializeField]
    Text _employeesCount;
    [SerializeField]
    UILabelPresenter _filterOptions;
    [SerializeField]
    Text _buildingNameTxt;
    [SerializeField]
    SortButtonPresenter[] _sortButtons;
    [SerializeField]
    UIButtonPresenter _payOut;

    [Header("Use Remove Buttons")]
    [SerializeField]
    PayPanelPresenter _payPanelPresenter;

    private readonly List<JailHospitalInfoPresenter> _staffPresenters = new List<JailHospitalInfoPresenter>();
    public IEnumerable<JailHospitalInfoPresenter> JailHospitalPresenters
    {
        get { return _staffPresenters; }
    }

    IObservableReadonlyCollection<IHuman> _humans;
    Comparison<object> _activeSorting;
    List<IHuman> _sortedHumans;
    List<EmployeeInfo> _sortedEmployeesInfo;
    JailHospitalInfoPresenter _selectedStaffInfoPresenter;
    IHuman _selectedHuman;

    /// <summary>
    /// Bounds on the per-frame scroll movement that counts as scrolling and clears the selection; a
    /// zero delta stays below _minDelta and keeps it.
    /// </summary>
    [SerializeField] private float _minDelta = 0.025f;
    [SerializeField] private float _maxDelta = 50.0f;

    /// <summary>
    /// ScrollRect content transform, which moves as the list scrolls; Update compares its position
    /// against the last one seen.
    /// </summary>
    Transform _scrollRectTransform;
    Vector3 _prevScrollRectPosition;

    IBuildingBehaviourController _currentBuildingBehaviour;

    public override void Init()
    {
        // _currentBuildingBehaviour decides the type, but the collection bound is the first city
        // building of that type; First throws if there is none.
        if (_currentBuildingBehaviour.Building.Type.Type == GameConstants.BuildingConstants.BuildingType.Hospital) {
            var building1 = Game.Controller.City.Buildings.First(b => b.Type.Type == GameConstants.BuildingConstants.BuildingType.Hospital);
            var hospitalBehaviourController =
                building1.Behaviour as HospitalBehaviourController;
            _humans = hospitalBehaviourController.Humans;
            hospitalBehaviourController.Humans.CollectionChanged += Humans_CollectionChanged;
            _buildingNameTxt.text = building1.DisplayName;
        }else if (_currentBuildingBehaviour.Building.Type.Type == GameConstants.BuildingConstants.BuildingType.Jail) {
            var building1 = Game.Controller.City.Buildings.First(b => b.Type.Type == GameConstants.BuildingConstants.BuildingType.Jail);
            var policeBehaviourController = building1.Behaviour as PoliceBehaviourController;
                _humans = policeBehaviourController.Humans;
            policeBehaviourController.Humans.CollectionChanged += Humans_CollectionChanged;
            _buildingNameTxt.text = building1.DisplayName;
        }else {
            Debug.LogError("[JailHospitalInfoWindowPresenter] : wrong building type");
        }

        if (_humans != null) {
            // This handler rebuilds the list on each collection change; Humans_CollectionChanged
            // also refreshes the counter.
            _humans.CollectionChanged += UpdateData;
        }
        _payOut.Command().Clicked += OnHumanPayOutClicked;

        _scrollRectTransform = _customUiScrollView.GetComponent<ScrollRect>().content;

        SetInJailHospitalCounter();
        _payPanelPresenter.Init();
    }

    private void Humans_CollectionChanged(object sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateData(_humans);
        SetInJailHospitalCounter();
    }

    /// <summary>
    /// Init reads this controller without a null check, so it has to be set first.
    /// </summary>
    public void SetBuildingPresenter(IBuildingBehaviourController beh)
    {
        _currentBuildingBehaviour = beh;
    }

    public override void Show()
    {
        base.Show();

        var foundFirstActivated = false;
        // The first enabled sort button supplies the active sorting and every later one is
        // disabled, so at most one stays enabled. The click handler is added on each Show and
        // removed in Hide.
        foreach (var item in _sortButtons) {
            item.Show();
            item.OnClick += SortButton_OnClick;
            if (item.Enabled && !foundFirstActivated) {
                foundFirstActivated = true;
                _activeSorting = item.GetSortingHandler();
            } else {
                item.Enabled = false;
            }
        }
        _payPanelPresenter.Hide();
        _payOut.Hide();


        // Clearing the selection before the rebuild keeps a pay panel from an earlier opening from
        // carrying over.
        _selectedStaffInfoPresenter = null;
        UpdateData(_humans);
    }

    public override void Hide()
    {
        base.Hide();


        // Only Humans_CollectionChanged is removed here, and only when the current controller is a
        // police or hospital controller.
        if (_currentBuildingBehaviour != null) {
            var policeBehaviourController =
                _currentBuildingBehaviour as PoliceBehaviourController;
            if (policeBehaviourController != null)
            {
                policeBehaviourController.Humans.CollectionChanged -=
                    Humans_CollectionChanged;
            }

            var hospitalBehaviourController =
                _currentBuildingBehaviour as HospitalBehaviourController;
            if (hospitalBehaviourController != null) {
                hospitalBehaviourController.Humans.CollectionChanged -=
                    Humans_CollectionChanged;
            }
        }

        foreach (var item in _sortButtons) {
            item.Hide();
            item.OnClick -= SortButton_OnClick;
        }

        UnsubscibeFromButtonsEvents();

    }

    private void SubscibeOnButtonsEvents()
    {
        for (var i = 0; i < _staffPresenters.Count; i++)
        {
            _staffPresenters[i].OnTapHumanSelectEvent += HandleOnTapHumanSelectButton;
        }
    }

    private void UnsubscibeFromButtonsEvents()
    {
        for (var i = 0; i < _staffPresenters.Count; i++)
        {
            _staffPresenters[i].OnTapHumanSelectEvent -= HandleOnTapHumanSelectButton;
        }
    }

    private void Update()
    {
        if (_scrollRectTransform.hasChanged)
        {
            // hasChanged is reset by hand so the next frame reports only new movement.
            _scrollRectTransform.hasChanged = false;
            var delta = _scrollRectTransform.position - _prevScrollRectPosition;
            HandleOnSlotTransformChanged(delta);
            _prevScrollRectPosition = _scrollRectTransform.position;
        }
    }

    private void SortButton_OnClick(SortButtonPresenter sortButton, Comparison<object> compareHandler)
    {
        // Disables every other enabled button so only the clicked one stays active, then clears
        // the selection and rebuilds with the new comparison.
        foreach (var item in _sortButtons) {
            if (item.Enabled == true && item != sortButton) {
                item.Enabled = false;
            }
        }
        _filterOptions.SetText(sortButton.FilterName.ToString(), false);
        _activeSorting = compareHandler;
        _selectedStaffInfoPresenter = null;
        UpdateData(_humans);
    }

    private void UpdateData(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateData(_humans);
    }

    private void UpdateData(IEnumerable<IHuman> humans)
    {
        SortEmployeesList(humans);
        UpdateListView();
        UpdateSelection();
    }

    private void UpdateListView()
    {
        var employeeCounter = 0;

        UnsubscibeFromButtonsEvents();

        // The selected human is remembered because the old rows, the selected presenter among
        // them, are destroyed below.
        _selectedHuman = _selectedStaffInfoPresenter ? _selectedStaffInfoPresenter.Human : null;
        _selectedStaffInfoPresenter = null;
        // Children are destroyed from the last index down; Unity carries out Destroy at the end of
        // the frame.
        for (var i = _container.transform.childCount - 1; i >= 0; i--) {
            Destroy(_container.transform.GetChild(i).gameObject);
        }
        _staffPresenters.Clear();

        foreach (var human in _sortedHumans)
        {
            var go = _customUiScrollView.AddScrollElement(_jailHospitalInfoPresenterPrefab, null);
            var staffInfoPresenter = go.transform.GetComponent<JailHospitalInfoPresenter>();

            var isHospital = false;
            long timeExit;
            // Hospital controllers mark the row as a hospital row; any other building is cast to
            // the police controller for the exit time.
            if (_currentBuildingBehaviour.Building.Type.Type == GameConstants.BuildingConstants.BuildingType.Hospital) {
                var hospitalB = (HospitalBehaviourController)_currentBuildingBehaviour;
                timeExit = hospitalB.GetExitTime(human);
                isHospital = true;
            }else {
                var policeB = (PoliceBehaviourController)_currentBuildingBehaviour;
                timeExit = policeB.GetExitTime(human);
            }

            staffInfoPresenter.SetHumanInfo(human, timeExit, isHospital);
            // The row whose human matches the remembered one becomes the selection again.
            if (_selectedHuman == human)
            {
                _selectedStaffInfoPresenter = staffInfoPresenter;
            }
            // Backgrounds alternate: on for rows 0, 2 and 4, off for rows 1, 3 and 5.
            staffInfoPresenter.SetEnableBackground(employeeCounter%2 == 0);

            staffInfoPresenter.transform.SetParent(_container.transform);
            staffInfoPresenter.transform.localScale = Vector3.one;

            ++employeeCounter;
            _staffPresenters.Add(staffInfoPresenter);
        }
        // Rows are subscribed only after all are built, matching the unsubscription at the start
        // of the rebuild.
        SubscibeOnButtonsEvents();

        _payPanelPresenter.Hide();

        // A zero id means no call is pending, so rebuilds within the delay share one scheduled
        // call, run after twice the current frame time.
        if (_schedularId == 0) {
            _schedularId = Director.Instance.Scheduler.Schedule(UpdateUsePanelPosition, Time.deltaTime * 2.0f);
        }
    }

    private uint _schedularId = 0;
    private void UpdateUsePanelPosition()
    {
        // Resetting the id first lets the next rebuild schedule again; reselecting the stored row
        // reattaches the pay panel to it.
        _schedularId = 0;
        if (_selectedStaffInfoPresenter != null)
        {
            HandleOnTapHumanSelectButton(_selectedStaffInfoPresenter);
        }
    }

    void SetInJailHospitalCounter()
    {
        // Shows held humans against all of the user's employees, for example 3/12.
        _employeesCount.text = string.Format("{0}/{1}", _humans.Count,
            Game.Controller.User.Employees.Employees.Count);
    }

    void OnHumanPayOutClicked(ViewPresenter presenter)
    {
        
    }

    void HandleOnTapHumanSelectButton(JailHospitalInfoPresenter staffInfoPresenter)
    {
        _selectedStaffInfoPresenter = staffInfoPresenter;
        _selectedHuman = _selectedStaffInfoPresenter.Human;

        // The pay panel is anchored to the selected row's RectTransform before ShowPayButton fills
        // and shows it.
        _payPanelPresenter.AttachToRectTransform(_selectedStaffInfoPresenter.GetComponent<RectTransform>());

        ShowPayButton();
        UpdateSelection();

    }

    void UpdateSelection()
    {
        ShowPayButton();
        // With the default bounds a zero delta is below _minDelta, so this call leaves the
        // selection in place.
        HandleOnSlotTransformChanged(Vector3.zero);
    }

    private void ShowPayButton()
    {
        if (_selectedStaffInfoPresenter != null && _selectedStaffInfoPresenter.Human != null) {
            // A selected row that lies outside the visible content rect hides the panel instead of
            // showing it.
            var slotItemInContentRect = CheckIsSlotItemInContentRect();
            if (!slotItemInContentRect) {
                _payPanelPresenter.Hide();
                return;
            }
            _payPanelPresenter.SetHuman(_selectedStaffInfoPresenter.Human);
            // Price is the row's last refreshed redemption price, shown with a dollar prefix; 250
            // becomes $250.
            _payPanelPresenter.SetPriceText("$" + _selectedStaffInfoPresenter.Price.ToString());
            _payPanelPresenter.Show();
            _payOut.Show();
        }else
        _payPanelPresenter.Hide();
    }


    bool CheckIsSlotItemInContentRect()
    {
        var staffInfoTransform = _selectedStaffInfoPresenter.transform.GetComponent<RectTransform>();
        // A row without a RectTransform counts as not visible.
        if(staffInfoTransform == null)
         return false;
        return _customUiScrollView.CheckIsItemInContentRect(staffInfoTransform);
    }

    void HandleOnSlotTransformChanged(Vector3 delta)
    {
        // The value is the delta's length, not its square; movement outside [_minDelta, _maxDelta]
        // leaves the selection alone.
        float sqrMagnitude = delta.magnitude;
        if (sqrMagnitude >= _minDelta && sqrMagnitude <= _maxDelta)
        {
            _payPanelPresenter.Hide();
            _selectedStaffInfoPresenter = null;
        }
    }

    /// <summary>
    /// Sort staff list by selected filter
    /// </summary>
    private void SortEmployeesList(IEnumerable<IHuman> humans)
    {
        // Both lists are reused and cleared on each call, so they hold only the current humans.
        _sortedHumans = _sortedHumans ?? new List<IHuman>();
        _sortedHumans.Clear();
        _sortedEmployeesInfo = _sortedEmployeesInfo ?? new List<EmployeeInfo>();
        _sortedEmployeesInfo.Clear();

        foreach (var human in humans)
        {
            var employee = EmployeeInfo.Create(human);
            _sortedEmployeesInfo.Add(employee);
        }

        // Without an active comparison the infos keep the collection's order; the lambda adapts
        // the object comparison to EmployeeInfo.
        if (_activeSorting != null) {
            _sortedEmployeesInfo.Sort((emp1, emp2) => _activeSorting(emp1, emp2));
        }

        // Maps each sorted info back to a human by matching Name with DisplayName, taking the
        // first human of that name not yet added, so duplicate names keep their collection order.
        // Example: humans Bob, Ann, Bob sorted by name give Ann, then the first Bob, then the
        // second Bob.
        for (var i = 0; i < _sortedEmployeesInfo.Count; i++)
        {
            foreach (var item in humans)
            {
                if (_sortedEmployeesInfo[i].Name.Equals(item.DisplayName) && !_sortedHumans.Contains(item))
                {
                    _sortedHumans.Add(item);
                    break;
                }
            }
        }
    }
}
