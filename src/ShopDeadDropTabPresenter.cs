/*
 * Lists the dead-drop packs from static data, one DeadDropPackPresenter each, with a row of
 * toggles that selects a pack and one shared buy button. The shared button forwards the click to
 * the selected pack's own buy command, so the purchase runs through that pack's presenter. Product
 * data is requested whenever the purchases provider is not loaded. The first time the Loaded flag
 * changes to true, the tab refreshes the pack presenters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopDeadDropTabPresenter : UIDataViewPresenter
{
    #region UI components

    [SerializeField] private DeadDropPackPresenter[] _deadDropPackPresenters;
    [SerializeField] private UIButtonPresenter _commonButton;
    [SerializeField] private InteractiveToggle[] _packageToggle;

    #endregion

    private List<DeadDrop.DeadDropPackData> _deadDropPackageList;
    /// <summary>
    /// Index of the selected pack. It is shared by the toggle handler, which writes it, and the
    /// shared buy button, which reads it. Init resets it to 0.
    /// </summary>
    private Property<int> _currentToggle = new Property<int>();


    public override void Init()
    {
        _deadDropPackageList = Game.Controller.StaticData.DeadDropData.Packs;
        // Removing before adding prevents a second subscription when Init runs more than once. The
        // same pattern is used for the button and the toggles.
        Game.Controller.User.PurchasesProvider.Loaded.Changed -= OnPurchasesProviderLoadedChanged;
        Game.Controller.User.PurchasesProvider.Loaded.Changed += OnPurchasesProviderLoadedChanged;

        if (!Game.Controller.User.PurchasesProvider.Loaded.Value)
            Game.Controller.User.RequestAllProducts();

        _currentToggle.Set(0, true);
        _commonButton.Command().Clicked -= OnCommonBuyButtonClicked;
        _commonButton.Command().Clicked += OnCommonBuyButtonClicked;

        for (var i = 0; i < _packageToggle.Length; i++)
        {
            _packageToggle[i].OnToggleValueChangedEvent -= OnToggleValueChangedHandler;
            _packageToggle[i].OnToggleValueChangedEvent += OnToggleValueChangedHandler;
            _packageToggle[i].Init();
        }
    }


    public override void Show()
    {
        base.Show();

        if (!Game.Controller.User.PurchasesProvider.Loaded.Value)
            Game.Controller.User.RequestAllProducts();
    }


    public override void Hide()
    {
        base.Hide();
    }


    protected override void OnUpdateState()
    {
        // Pairs pack i with presenter i up to the shorter of the two lengths. With 4 packs and 3
        // presenters, only the first 3 packs are shown.
        for (var i = 0; i < _deadDropPackageList.Count && i < _deadDropPackPresenters.Length; i++)
        {
            _deadDropPackPresenters[i].UpdateUiData(_deadDropPackageList[i]);
        }
    }


    private void OnToggleValueChangedHandler(UnityEngine.UI.Toggle obj)
    {
        // Finds the toggle's index by matching its Toggle. A toggle that is not in the array
        // leaves the index at -1, and the selection does not change.
        var index = -1;
        for (var i = 0; i < _packageToggle.Length; i++)
        {
            if (obj == _packageToggle[i].Toggle)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
            return;

        _currentToggle.Set(index, true);
    }


    private void OnCommonBuyButtonClicked(ViewPresenter button)
    {
        var presenter = GetDeadDropPackPresenter(_currentToggle.Value);
        if (presenter == null)
            return;

        // Calls the selected presenter's own button command, so its click handler starts the
        // purchase exactly as a direct tap would.
        presenter.BuyButton.Command().OnClicked(presenter.BuyButton);
    }


    private void OnDestroy()
    {
        for (var i = 0; i < _packageToggle.Length; i++)
        {
            var toggle = _packageToggle[i];
            if (toggle != null)
                toggle.OnToggleValueChangedEvent -= OnToggleValueChangedHandler;
        }

        // The chain of null checks lets teardown run after the game controller or user is gone.
        if (Game.Controller != null && Game.Controller.User != null && Game.Controller.User.PurchasesProvider != null)
            Game.Controller.User.PurchasesProvider.Loaded.Changed -= OnPurchasesProviderLoadedChanged;
    }


    private void OnPurchasesProviderLoadedChanged()
    {
        // Waits for the true value, then unsubscribes, so the refresh happens once per
        // subscription.
        if (Game.Controller.User.PurchasesProvider.Loaded.Value)
        {
            Game.Controller.User.PurchasesProvider.Loaded.Changed -= OnPurchasesProviderLoadedChanged;
            UpdateState(false);
        }
    }


    private DeadDropPackPresenter GetDeadDropPackPresenter(int index)
    {
        // ElementAt indexes the array by position, so the index must be inside the presenter
        // array.
        return _deadDropPackPresenters.ElementAt(index);
    }
}
