/*
 * Shows one strain's stats in a selling window and keeps its stock, market-share and harvest
 * readouts live. UpdateProductInfo fills the labels and progress bars from a PlantStrain, or from
 * a Goods item's strain, and subscribes to the strain's total count, its market demand share and
 * the goods' harvest changes. Each UpdateProductInfo call and Hide drops the previous
 * subscriptions first. Show and Hide report through an optional callback and wire the info button,
 * which toggles the more-info popup through a notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using static Game;
using PlantsModels;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using NotificationScripts;

public class ProductSellingWindowPresenter : UIDataViewPresenter 
{
    [Header("Product info")]
    [SerializeField] private UILabelPresenter _nameLabel;
    [SerializeField] private UILabelPresenter _rarityLabel;
    [SerializeField] private Image _avatarImage;

    [Header("Stats")]
    [SerializeField] private UIProgressBarPresenter _strengthProgressBar;
    [SerializeField] private UIProgressBarPresenter _successfullProgressBar;
    [SerializeField] private UILabelPresenter _speedLabel;
    [SerializeField] private UILabelPresenter _curesLabel;

    [Header("GeneralInfo")]
    [SerializeField] private UILabelPresenter _demandLabel;
    [SerializeField] private UILabelPresenter _stockLabel;
    [SerializeField] private UILabelPresenter _profitLabel;

    [Header("Info Window Data")]
    [SerializeField] private UIButtonPresenter _showInfoButton;
    [SerializeField] private RectTransform _infoWindowRectTransform;

    /// <summary>
    /// Optional; Show passes true and Hide passes false.
    /// </summary>
    private Action<bool> _showHideCallback;
    private PlantsModels.PlantStrain _strain;
    private Goods _goods;

    /// <summary>
    /// Kept so Unsubscribe can detach OnDemandChanged from the same share object.
    /// </summary>
    private IReadOnlyProperty<int, IMarketDemand> _demandShare;

    public void SetupShowHideCallback(Action<bool> showHideCallback) 
    {
        _showHideCallback = showHideCallback;
    }

    /// <summary>
    /// The harvest handler is attached after the strain overload runs, because that overload's
    /// Unsubscribe would otherwise remove it again.
    /// </summary>
    public void UpdateProductInfo(Goods goods)
    {
        Unsubscribe();
        _goods = goods;
        UpdateProductInfo(goods.PlantStrain);
        _goods.OnHarvestChanged += OnHarvestChanged;
    }
    public void UpdateProductInfo(PlantsModels.PlantStrain strain) 
    {
        Unsubscribe();

        _strain = strain;

        _nameLabel.SetText(_strain.StrainName);
        _avatarImage.sprite = _strain.GetStrainIcon();
        // Stats are mapped onto a 0–10 scale, e.g. strength 7 gives progress 0.7.
        _strengthProgressBar.SetProgress(strain.Strength / 10f);
        _successfullProgressBar.SetProgress(strain.Successful / 10f);

        // Without a matching market demand, the demand label keeps its previous text.
        var demand = Game.Controller.User.Demands.MarketDemands.Find(d => d.Strain == _strain);
        if (demand != null) {
            _demandShare = demand.MarketShare;
            _demandShare.SChanged += OnDemandChanged;
            // Called once directly so the label is filled before any change arrives.
            OnDemandChanged(demand);
        }

        // Example: 3725 s gives 62 m 5 s, then, since 62 exceeds 59, "1h 2m 5s"; divisions are
        // integer before FloorToInt.
        int time = strain.GrowTime;
        int seconds = time;
        int minutes = 0;
        int hours = 0;
        string formated = seconds + "s";

        if (seconds > 59) {
            minutes = Mathf.FloorToInt((float)(seconds / 60));
            seconds -= minutes * 60;
            formated = minutes + "m " + seconds + "s";
        }
        if(minutes > 59) {
            hours = Mathf.FloorToInt((float)(minutes / 60));
            minutes -= hours * 60;
            formated = hours +"h "+ minutes + "m " + seconds + "s";
        }

        _speedLabel.SetText(formated);

        _curesLabel.SetText(_strain.Effect.ToString());

        _stockLabel.SetText(_strain.TotalCount.Value.ToString());
        _strain.TotalCount.Bind(OnCountChanged);

        var averageProfit = Game.Controller.User.Planting.GetAverageProfitForStrain(_strain);
        // Sign prefix plus absolute value, e.g. -15 shows "-$15", 20 shows "+$20" and 0 shows
        // "$0".
        _profitLabel.SetText(string.Format("{0}${1}", averageProfit > 0 ? "+" : averageProfit < 0 ? "-" : string.Empty, Mathf.Abs(averageProfit)));
    }

    public override void Show() {
        if (_showHideCallback != null) {
            _showHideCallback(true);
        }
        base.Show();
        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
        _showInfoButton.Command().Clicked += HandleShowInfoButtonClick;
    }
    /// <summary>
    /// Also closes any open more-info popup before base.Hide runs.
    /// </summary>
    public override void Hide()
    {
        Unsubscribe();
        if (_showHideCallback != null) {
            _showHideCallback(false);
        }
        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
        MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new WindowType[] { WindowType.MoreInfoWindow });
        base.Hide();
    }

    private void Unsubscribe()
    {
        if (_strain != null) {
            _strain.TotalCount.Detach(OnCountChanged);
        }

        if (_demandShare != null)
            _demandShare.SChanged -= OnDemandChanged;

        if (_goods != null) {
            _goods.OnHarvestChanged -= OnHarvestChanged;
        }
    }
    private void OnDemandChanged(IMarketDemand mDemand)
    {
        var share = mDemand.MarketShare.Value;

        // Shows the share rounded to no decimals, followed by a percent sign.
        _demandLabel.SetText(string.Format("{0:F0}%", share));
    }
    private void OnCountChanged(int count)
    {
        _stockLabel.SetText(count.ToString());
    }
    private void OnHarvestChanged(Harvest harvest)
    {
        // The window closes itself once the tracked harvest becomes empty.
        if (_goods == null || harvest.Empty) {
            Hide();
        }
    }

    #region Info Window Functions
    private bool IsMoreInfoWindowActive() {
        var controller = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.MoreInfoWindow);
        return controller != null && controller.IsActive();
    }
    /// <summary>
    /// Toggles the popup; values follow the same order as the select window, taken straight from
    /// the strain.
    /// </summary>
    private void HandleShowInfoButtonClick(ViewPresenter button) {
        if (IsMoreInfoWindowActive()) {
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new WindowType[] { WindowType.MoreInfoWindow });
            return;
        }
        
        List<string> valuesList = new List<string>();
        valuesList.Add(_strain.Strength.ToString());
        valuesList.Add(_strain.Successful.ToString());
        valuesList.Add(Mathf.RoundToInt((float)_strain.ProductBasePrice).ToString());
        valuesList.Add(Formating.TimeToString(_strain.GrowTime));
        valuesList.Add(_strain.Effect.ToString());

        Hashtable hashtable = new Hashtable();
        hashtable.Add("rect", _infoWindowRectTransform);
        hashtable.Add("type", MoreInfoWindowGroup.eType.Weed);
        hashtable.Add("values", valuesList);

        var notification = new Notification(this, hashtable);
        NotificationCenter.Instance.PostNotification("MoreInfoOpenNotification", notification);
    }
    #endregion
}
