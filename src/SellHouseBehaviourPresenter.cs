using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Binds cashbox presenter i to cashbox i of the sell house, also for cashboxes added by a level
/// up; spare presenters are hidden. The jars stand at the container places while this is enabled.
/// Inside the shop, the sale progress bar follows the closest auto or idle trade, and its trade
/// button turns that trade into manual trading.
/// </summary>
public class SellHouseBehaviourPresenter : BuildingBehaviourPresenter<SellHouseBehaviourController>
{
    [SerializeField]
    private CashboxPresenter[] _cashboxes = new CashboxPresenter[0];
    [SerializeField]
    private PlacesComponent _containerPlaces;
    [SerializeField]
    private GameObject _containerPrefab;

    private readonly List<WeedContainerPresenter> _containers = new List<WeedContainerPresenter>();
    private WaitForManualProgressBarController _progressBar;

    public CashboxPresenter[] Cashboxes
    {
        get { return _cashboxes; }
    }

    protected override void Init()
    {
        BindCashboxes();
        Controller.Cashboxes.CollectionChanged += (sender, e) => BindCashboxes();
        if (isActiveAndEnabled)
        {
            OnEnable();
        }

        if (CanvasFinder.GetMainCanvas() != null)
        {
            _progressBar = new WaitForManualProgressBarController();
            _progressBar.OnTradeButtonClick += ProgressBar_OnTradeButtonClick;
            Controller.ClosestTradingProgress.ValueChanged += progress => UpdateProgressBar();
            Controller.Building.Look.ValueChanged += look => UpdateProgressBar();
        }
    }

    private bool IsInside
    {
        get { return Controller.Building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside; }
    }

    private void UpdateProgressBar()
    {
        var progress = Controller.ClosestTradingProgress.Value;
        _progressBar.Update(progress);
        if (progress > 0f && IsInside)
        {
            _progressBar.Show();
        }
        else
        {
            _progressBar.Hide();
        }
    }

    private void ProgressBar_OnTradeButtonClick()
    {
        if (IsInside && Controller.ClosestTradingProgress.Value > 0f)
        {
            Controller.StartManualTrading();
        }
    }

    private void OnEnable()
    {
        if (Controller == null || _containerPlaces == null || _containers.Count > 0)
        {
            return;
        }

        var places = _containerPlaces.Places;
        for (var i = 0; i < Controller.Containers.Count && i < places.Length; i++)
        {
            var container = Controller.Containers[i];
            _containers.Add(WeedContainerPresenter.Create(container, _containerPrefab, places[i]));
            container.Position.Set(places[i].position, false);
        }
    }

    private void OnDisable()
    {
        foreach (var container in _containers)
        {
            container.Recycle();
        }
        _containers.Clear();
    }

    /// <summary>
    /// Null when no cashbox is bound.
    /// </summary>
    public CashboxPresenter GetCashboxWithMinQueue()
    {
        return _cashboxes.Where(c => c.Controller != null).OrderBy(c => c.Controller.Queue.Count).FirstOrDefault();
    }

    /// <summary>
    /// The cashbox the employee is attached to, else the first bound one.
    /// </summary>
    public CashboxPresenter GetCashboxForEmploye(IHuman human)
    {
        var bound = _cashboxes.Where(c => c.Controller != null);
        return bound.FirstOrDefault(c => c.Controller.AssignedStaff.Value != null && c.Controller.AssignedStaff.Value.Human == human)
            ?? bound.FirstOrDefault();
    }

    private void BindCashboxes()
    {
        for (int i = 0; i < _cashboxes.Length; i++)
        {
            bool used = i < Controller.Cashboxes.Count;
            _cashboxes[i].gameObject.SetActive(used);
            if (used && _cashboxes[i].Controller != Controller.Cashboxes[i])
            {
                _cashboxes[i].Init(Controller.Cashboxes[i]);
            }
        }
    }
}
