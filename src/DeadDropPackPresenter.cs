/*
 * Shows one dead-drop pack: its item count on both the selected and unselected labels, the store
 * price, and an optional discount panel. UpdateUiData stores the pack, fills the labels and
 * rebinds the buy button. The price is filled when the product reports it has loaded from the
 * store, with an activity indicator shown until then. A buy click starts a purchase through
 * PurchaseHelper. Success posts DeadDropBoughtMessage and adds suitcases to the user, and a
 * failure with a message shows an error alert.
 */
using System;
using Core.Messaging;
using UnityEngine;

public class DeadDropPackPresenter : ViewPresenter
{
    #region UI components

    [SerializeField] private UILabelPresenter _selectedPackCount;
    [SerializeField] private UILabelPresenter _unselectedPackCount;
    [SerializeField] private UILabelPresenter _price;
    [SerializeField] private UIButtonPresenter _buyButton;
    [SerializeField] private GameObject _discountPanel;
    [SerializeField] private UILabelPresenter _discountInfo;
    [SerializeField] private ActivityIndicator _activityIndicator;

    #endregion


    /// <summary>
    /// Read later by the price callback and the purchase code, so UpdateUiData must run before
    /// either one fires.
    /// </summary>
    private DeadDrop.DeadDropPackData _ddData;


    public UIButtonPresenter BuyButton { get { return _buyButton; } }


    public void UpdateUiData(DeadDrop.DeadDropPackData data)
    {
        _ddData = data;
        _selectedPackCount.SetText(data.ItemsCount.ToString());
        _unselectedPackCount.SetText(data.ItemsCount.ToString());

        // If the store data is already loaded, the price is filled at once. Otherwise
        // LoadedStoreInfo is bound to the flag and the spinner stays up until it reports true.
        if (data.Product.LoadedFromStore.Value)
            LoadedStoreInfo(true);
        else
        {
            data.Product.LoadedFromStore.Bind(LoadedStoreInfo);
            _activityIndicator.Show();
        }

        // A null or empty DiscountInfo clears the label and hides the panel. Any other text is
        // shown in the panel.
        if (string.IsNullOrEmpty(data.DiscountInfo))
        {
            _discountInfo.SetText(string.Empty);
            HideDiscountPanel();
        }
        else
        {
            _discountInfo.SetText(data.DiscountInfo);
            ShowDiscountPanel();
        }

        // Removing the handler before adding it keeps exactly one click handler, however many
        // times UpdateUiData is called.
        UnsubscribeEvents();
        SubscribeEvents();
    }


    private void LoadedStoreInfo(bool didLoad)
    {
        if (didLoad)
        {
            _price.SetText(_ddData.Product.LocalizedPrice);
            _activityIndicator.Hide();
        }
        else
            _activityIndicator.Show();
    }


    private void ShowDiscountPanel()
    {
        _discountPanel.SetActive(true);
    }


    private void HideDiscountPanel()
    {
        _discountPanel.SetActive(false);
    }


    private void SubscribeEvents()
    {
        _buyButton.Command().Clicked += OnPackageBuyButtonClicked;
    }


    /// <summary>
    /// A new PurchaseHelper is made for each click, and the result comes back through
    /// OnFinishProductRequestCallback.
    /// </summary>
    private void OnPackageBuyButtonClicked(ViewPresenter button)
    {
        var helper = new PurchaseHelper();
        helper.StartBuy(_ddData.Product, OnFinishProductRequestCallback);
    }


    private void OnFinishProductRequestCallback(PurchaseSystem.PurchaseResult result)
    {
        // The bus message goes out before the suitcases are added. Any state other than Success
        // with an empty message ends with no feedback.
        if (result.State == PurchaseSystem.PurchaseStates.Success)
        {
            Messaging.GlobalMessageBus.Post(this, new DeadDropBoughtMessage(_ddData.ItemsCount));
            Game.Controller.User.DeadDrops.AddSuitCases(_ddData.ItemsCount, true);                        
        }
        else if (!string.IsNullOrEmpty(result.Message))
        {
            ShowErrorAlert(result.Message);            
        }
    }


    private void ShowErrorAlert(string error)
    {
        var title = "Error";
        var message = error;
        // Split('"').Length - 1 counts the quote characters. For the text Failed: "Item
        // unavailable" there are two, so the alert shows only Item unavailable. With fewer than
        // two quotes the whole error is shown.
        if (error.Split('"').Length - 1 > 1)
            message = GetStringInQuotas(error);

        var alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
        alert.ShowAlert(title, message);
    }


    /// <summary>
    /// Takes the text between the first and the last quote, so any quotes inside that span are
    /// kept.
    /// </summary>
    private string GetStringInQuotas(string text)
    {
        var firstIndex = text.IndexOf('"');
        var lastIndex = text.LastIndexOf('"');
        var result = text.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
        return result;
    }


    private void UnsubscribeEvents()
    {
        if (_buyButton)
            _buyButton.Command().Clicked -= OnPackageBuyButtonClicked;
    }


    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
}
