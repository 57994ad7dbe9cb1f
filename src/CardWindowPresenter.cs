/*
 * Shows a character card window with an avatar, a name, four stat bars, rarity art and a hire
 * panel whose button starts an in-app purchase of the character's product. Show attaches the
 * button handlers and a listener on the purchases provider's Loaded flag. If products are not
 * loaded yet, Show requests them, shows a spinner and starts a timeout that reveals the
 * no-internet text; UpdateUI later fills in the localized price. A successful purchase marks the
 * character purchased, posts a PackBoughtMessage and swaps the hire button for tap-to-open text;
 * HideOnTap then plays the open animation. UpdateUI and the handlers read _celebrity, so
 * UpdateInfo or UpdateHumanInfo has to run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Messaging;
using DeadDrop.Models;
using InventorySystem.Models;
using NotificationScripts;
using PurchaseSystem;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.Utility;

public class CardWindowPresenter : UIDataViewPresenter
{
    [SerializeField, Header("Avatar")]
    private Image _avatar;

    [SerializeField]
    private Image _hireAvatar;

    [SerializeField, Header("Name")]
    private Text _name;

    [Header("Stats"), SerializeField]
    private UIProgressBarPresenter _strengthProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _intelligenceProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _speedProgressBar;

    [SerializeField]
    private UIProgressBarPresenter _charismaProgressBar;

    [SerializeField, Header("Info")]
    private UIButtonPresenter _moreDetailsButton;

    [SerializeField]
    private GameObject _hirePanel;

    [SerializeField]
    private UIButtonPresenter _hireButton;

    [SerializeField]
    private Text _adHireText;

    [SerializeField]
    private GameObject _hireButtonText;

    [SerializeField]
    private UILabelPresenter _localizedPrice;

    [SerializeField]
    private ActivityIndicator _buttonActivityIndicator;

    [SerializeField]
    private GameObject _noInternetText;

    [SerializeField]
    private UILabelPresenter _tapToOpenText;

    [SerializeField]
    private CardWindowParticlesPresenter _cardOpenParticlesPresenter;

    [SerializeField]
    private GameObject _infoPanel;

    [SerializeField, Header("Rarity Sprites")    ]
    private Image _backRarityImage;

    [SerializeField]
    private Image _lineRarityImage;

    [SerializeField]
    private Image _frameRarityImage;

    [SerializeField]
    private ItemCardWindowHelper _cardHelper;
    
    [SerializeField, Header("Info Window Data")]
    private UIButtonPresenter _showInfoButton;

    [SerializeField]
    private RectTransform _infoWindowRectTransform;

    /// <summary>
    /// Set from the celebrity data's InfoUrl in UpdateInfo and opened by the more-details button;
    /// UpdateHumanInfo leaves it as it was.
    /// </summary>
    private string _moreDetailsURL;
    /// <summary>
    /// Reveals the no-internet text if products do not load in time. Hide, UpdateUI (once products
    /// are loaded) and each new Show all discard it.
    /// </summary>
    private TimeoutController _timeoutController;
    /// <summary>
    /// The format captured from the ad-hire label's first text. It has to be kept because the label
    /// is then overwritten with the formatted result. Empty means it has not been captured yet.
    /// </summary>
    private string _adHireFormat = string.Empty;
    /// <summary>
    /// The character on display. Both update methods set it, and UpdateUI, the purchase callback
    /// and the info handler read it.
    /// </summary>
    private HumanPresenter _celebrity;
    /// <summary>
    /// True from a successful purchase until the tap that opens the card. HideOnTap uses it to
    /// choose between closing the window and playing the open animation.
    /// </summary>
    private bool _purchaseProvided;
    /// <summary>
    /// Read only by UpdateHirePanel, so setting the property takes effect at the next Show or
    /// update call, not at once.
    /// </summary>
    private bool _isNeedToShowHireInfo = true;

    public bool IsNeedToShowHireInfo
    {
        get
        {
            return _isNeedToShowHireInfo;
        }
        set
        {
            _isNeedToShowHireInfo = value;
        }
    }

    public override void Init()
    {
        base.Init();
        _cardOpenParticlesPresenter.Init();
    }

    public override void Show()
    {
        base.Show();
        ShowHireButton();
        _moreDetailsButton.Command().Clicked += this.HandleOnMoreDetailButtonClicked;
        _hireButton.Command().Clicked += this.HandleInviteButtonClicked;
        _showInfoButton.Command().Clicked += this.HandleShowInfoButtonClick;
        UpdateHirePanel();
        _tapToOpenText.Hide();
        HideNoInternetText();
        // Subscribing before checking Loaded lets a later load trigger UpdateUI. The handler
        // removes itself after the first change.
        Game.Controller.User.PurchasesProvider.Loaded.Changed += this.OnPurchasesProviderLoadedChanged;
        if (!Game.Controller.User.PurchasesProvider.Loaded.Value)
        {
            _hireButtonText.SetActive(false);
            _localizedPrice.SetText(string.Empty);
            // A timeout left from an earlier Show is discarded before it is replaced, so it cannot
            // show the no-internet text later.
            if (_timeoutController != null)
            {
                _timeoutController.DiscardTimeout();
            }
            _timeoutController = new TimeoutController(GameConstants.InAppPurchase.CallbackTimeoutSmall, ShowNoInternetText);
            _timeoutController.SetTimeout();
            _buttonActivityIndicator.Show();
            Game.Controller.User.RequestAllProducts();
            return;
        }
        // Products are already loaded: only the spinner is hidden, and the price label keeps
        // whatever UpdateUI last wrote.
        _buttonActivityIndicator.Hide();
    }

    public override void Hide()
    {
        if (_timeoutController != null)
        {
            _timeoutController.DiscardTimeout();
        }
        _moreDetailsButton.Command().Clicked -= this.HandleOnMoreDetailButtonClicked;
        _hireButton.Command().Clicked -= this.HandleInviteButtonClicked;
        _showInfoButton.Command().Clicked -= this.HandleShowInfoButtonClick;
        Game.Controller.User.PurchasesProvider.Loaded.Changed -= this.OnPurchasesProviderLoadedChanged;
        
        // The stop-sound notification is posted only while the object is still active.
        if (this.gameObject.activeSelf)
            NotificationCenter.Instance.PostNotification("StopPlayHumanSelectSoundNotification");
        
        // Also closes an open more-info window so it does not stay on screen after the card.
        if(IsMoreInfoWindowActive())
        {
            WindowsPool.Instance.HideWindowsWithTypes(WindowType.MoreInfoWindow);
        }
        
        base.Hide();
    }

    /// <summary>
    /// Every tap closes the more-info window. Without a completed purchase the whole card window
    /// closes. After a purchase, the first tap, while the tap-to-open text shows, plays the open
    /// particles, hides the hire panel and clears _purchaseProvided, so the next tap closes the
    /// window.
    /// </summary>
    public void HideOnTap()
    {
        WindowsPool.Instance.HideWindowsWithTypes(WindowType.MoreInfoWindow);
        if (!_purchaseProvided)
        {
            HideCardWindow();
            return;
        }
        if (_tapToOpenText.isActiveAndEnabled)
        {
            _cardOpenParticlesPresenter.StartAnimation(CardWindowParticlesPresenter.ParticlesAnimationType.Open);
            HideHireInfoPanel();
            _tapToOpenText.Hide();
            _purchaseProvided = false;
        }
    }

    public void UpdateInfo(HumanPresenter celebrity)
    {
        _celebrity = celebrity;
        Celebrities.CelebrityData celebrityData = Game.Controller.StaticData.Celebrities.GetCelebrityData(_celebrity.Controller.Id);
        // Throws before any UI changes when the static data has no entry for the character's id.
        if (celebrityData == null)
        {
            throw new ArgumentException("No CelebrityData for human, id = " + celebrity.Controller.Id, "celebrity");
        }
        SetupBasePresenterData(celebrity);
        _moreDetailsURL = celebrityData.InfoUrl;
        // The format is captured only on the first call. For example, if the label first reads
        // "HIRE {0}" and the name is "Ann", it becomes "HIRE ANN", and later calls format from the
        // stored text again.
        if (_adHireFormat == string.Empty)
        {
            _adHireFormat = _adHireText.text;
        }
        string text = string.Format(_adHireFormat, _celebrity.DisplayName);
        _adHireText.text = text.ToUpper();
        // Fills in the price at once if products are already loaded; otherwise this does nothing.
        UpdateUI();
        // Overrides the Epic or Common rarity that SetupBasePresenterData chose, so this card
        // always uses Rare art.
        this.SetupRaritySprites(GameConstants.Rarity.Rare);
        UpdateHirePanel();
        SetInfoPanelActivity(true);
    }

    /// <summary>
    /// Shows a character with its current outfit buffs on the stat bars and hides the info panel;
    /// the more-details URL is not changed.
    /// </summary>
    public void UpdateHumanInfo(HumanPresenter human)
    {
        SetupBasePresenterData(human, true);
        UpdateHirePanel();
        SetInfoPanelActivity(false);
    }

    /// <summary>
    /// Each stat bar gets a base progress from the character type and a buff progress. With
    /// isShowOutfit the buff progress comes from the controller's current value, otherwise it is
    /// zero. Both values are divided by 10, so a stat of 7 fills 0.7 of the bar.
    /// </summary>
    private void SetupBasePresenterData(HumanPresenter human, bool isShowOutfit = false)
    {
        _celebrity = human;
        if (isShowOutfit)
        {
            _avatar.sprite = _celebrity.FullSizeAvatarSprite;
        }
        else
        {
            _avatar.sprite = _celebrity.FullSizeInitialAvatarSprite;
        }
        _hireAvatar.sprite = _celebrity.FullSizeInitialAvatarSprite;
        _hireAvatar.SetNativeSize();
        _name.text = _celebrity.DisplayName.ToUpper();
        if (isShowOutfit)
        {
            this._strengthProgressBar.SetBuffProgess(human.Controller.Strength.Value / 10f);
            this._speedProgressBar.SetBuffProgess(human.Controller.Speed.Value / 10f);
            this._intelligenceProgressBar.SetBuffProgess(human.Controller.Intelligence.Value / 10f);
            this._charismaProgressBar.SetBuffProgess(human.Controller.Charisma.Value / 10f);
        }
        else
        {
            this._strengthProgressBar.SetBuffProgess(0f);
            this._speedProgressBar.SetBuffProgess(0f);
            this._intelligenceProgressBar.SetBuffProgess(0f);
            this._charismaProgressBar.SetBuffProgess(0f);
        }
        this._strengthProgressBar.SetProgress(_celebrity.Controller.Type.Strength / 10f);
        this._speedProgressBar.SetProgress(_celebrity.Controller.Type.Speed / 10f);
        this._intelligenceProgressBar.SetProgress(_celebrity.Controller.Type.Intelligence / 10f);
        this._charismaProgressBar.SetProgress(_celebrity.Controller.Type.Charisma / 10f);

        // Celebrity recognition gives Epic art; every other recognition gives Common.
        var rarity = human.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity
            ? GameConstants.Rarity.Epic
            : GameConstants.Rarity.Common;
        
        SetupRaritySprites(rarity);
    }

    private void SetupRaritySprites(GameConstants.Rarity rarity)
    {
        // Without a card helper the rarity images keep their current sprites.
        if (_cardHelper == null)
            return;
        
        _backRarityImage.sprite = _cardHelper.GetBackSpriteByRare(rarity);
        _lineRarityImage.sprite = _cardHelper.GetLineSpriteByRare(rarity);
        _frameRarityImage.sprite = _cardHelper.GetFrameSpriteByRare(rarity);
    }

    private void OnPurchasesProviderLoadedChanged()
    {
        Game.Controller.User.PurchasesProvider.Loaded.Changed -= this.OnPurchasesProviderLoadedChanged;
        // Runs UpdateUI through the director's scheduler with a 0.1 delay instead of directly
        // inside the change callback.
        MonoSingleton<Director>.Instance.Scheduler.Schedule(UpdateUI, 0.1f);
    }

    private void UpdateUI()
    {
        // Does nothing while products are not loaded, so the spinner and the timeout stay in
        // place.
        if (Game.Controller.User.PurchasesProvider.Loaded.Value)
        {
            if (this._timeoutController != null)
            {
                this._timeoutController.DiscardTimeout();
            }
            this.HideNoInternetText();
            this._buttonActivityIndicator.Hide();
            Celebrities.CelebrityData celebrityData = Game.Controller.StaticData.Celebrities.GetCelebrityData(this._celebrity.Controller.Id);
            PurchaseSystem.ProductInfo product = celebrityData.Product;
            ShowHireButton();
            // The price shows only when the product exists, came from the store and has a
            // localized price. Otherwise a warning is logged and the price label and hire text are
            // cleared, but the hire button stays visible.
            if (product != null && product.LoadedFromStore.Value && product.LocalizedPrice != null)
            {
                _localizedPrice.SetText(product.LocalizedPrice);
                _hireButtonText.SetActive(true);
                return;
            }
            Debug.LogWarning("Failed to get celebrity's product store info, name = " + this._celebrity.Name);
            this._localizedPrice.SetText(string.Empty);
            this._hireButtonText.SetActive(false);
        }
    }

    private void HandleOnMoreDetailButtonClicked(ViewPresenter button)
    {
        Application.OpenURL(_moreDetailsURL);
    }

    private void HandleInviteButtonClicked(ViewPresenter button)
    {
        // Detaching first keeps repeated taps from starting several purchases.
        // OnFinishProductRequestCallback attaches the handler again after a failed purchase, and
        // the next Show attaches it as well.
        _hireButton.Command().Clicked -= HandleInviteButtonClicked;
        if (Game.Controller.User.PurchasesProvider.Loaded.Value)
        {
            Celebrities.CelebrityData celebrityData = Game.Controller.StaticData.Celebrities.GetCelebrityData(_celebrity.Controller.Id);
            this._cardOpenParticlesPresenter.StopAnimation(CardWindowParticlesPresenter.ParticlesAnimationType.Idle);
            PurchaseHelper purchaseHelper = new PurchaseHelper();
            // An already purchased product gets the "Restored!" alert, and StartBuy is still
            // called for it.
            if (purchaseHelper.IsProductPurchased(celebrityData.Product))
            {
                ShowAlert("Restored!", "You've successfully restored your purchase!");
            }
            purchaseHelper.StartBuy(celebrityData.Product, OnFinishProductRequestCallback);
        }
    }

    private void OnFinishProductRequestCallback(PurchaseResult result)
    {
        // Set before branching, so a failed result also clears any earlier success.
        _purchaseProvided = (result.State == PurchaseStates.Success);
        if (result.State == PurchaseStates.Success)
        {
            // SetPurchased is called only when the controller is not already marked purchased.
            if (!_celebrity.Controller.Purchased.Value)
            {
                _celebrity.Controller.SetPurchased();
            }
            Celebrities.CelebrityData celebrityData = Game.Controller.StaticData.Celebrities.GetCelebrityData(_celebrity.Controller.Id);
            ((IMessageBusPoster)Messaging.GlobalMessageBus).Post(this, new PackBoughtMessage(celebrityData.Product.CurrentAlias.Name));
            HideHireButton();
            ShowTapToOpenText();
            return;
        }
        // The failure is ignored when the window is no longer active: no alert, no idle animation
        // and no handler attached again.
        if (!IsActive)
        {
            return;
        }
        // An error alert appears only for a non-empty message.
        if (!string.IsNullOrEmpty(result.Message))
        {
            HandlePurchaseError(result.Message);
        }
        _cardOpenParticlesPresenter.StartAnimation(CardWindowParticlesPresenter.ParticlesAnimationType.Idle);
        _hireButton.Command().Clicked += HandleInviteButtonClicked;
    }

    private void HideCardWindow()
    {
        WindowsPool.Instance.HideWindow(Owner);
    }

    private void HideHireInfoPanel()
    {
        _hirePanel.SetActive(false);
    }

    private void ShowHireInfoPanel()
    {
        _hirePanel.SetActive(true);
        _cardOpenParticlesPresenter.StartAnimation(CardWindowParticlesPresenter.ParticlesAnimationType.Idle);
    }

    private void UpdateHirePanel()
    {
        if (_isNeedToShowHireInfo)
        {
            this.ShowHireInfoPanel();
        }
        else
        {
            this.HideHireInfoPanel();
        }
    }

    private void ShowHireButton()
    {
        this._hireButton.gameObject.SetActive(true);
    }

    private void HideHireButton()
    {

        this._hireButton.gameObject.SetActive(false);
    }

    private void ShowTapToOpenText()
    {
        _tapToOpenText.Show();
    }

    private void ShowNoInternetText()
    {
        this._noInternetText.gameObject.SetActive(true);
    }

    private void HideNoInternetText()
    {
        this._noInternetText.gameObject.SetActive(false);
    }

    private void HandlePurchaseError(string error)
    {
        if (error != null)
        {
            ShowErrorAlert(error.GetPrintableString());
        }
    }

    /// <summary>
    /// Splitting on '"' yields one more part than there are quotes. With two or more quotes, the
    /// message is cut down to the text between the first and last quote; for example, Error
    /// "Payment declined" 42 becomes Payment declined.
    /// </summary>
    private void ShowErrorAlert(string error)
    {
        const string title = "Error";
        string message = error;
        int quotesCount = error.Split(new char[] {'"'}).Length - 1;
        if (quotesCount > 1)
        {
            message = GetStringInQuotas(error);
        }
        ShowAlert(title, message);
    }

    private void ShowAlert(string title, string message)
    {
        var alertController = new AlertWindowController(WindowsPool.Instance);
        alertController.ShowAlert(title: title, content: message, onButton1Clicked: null);
    }

    /// <summary>
    /// Expects at least two quotes, which ShowErrorAlert checks. It takes the text between the
    /// first and the last one, so a"b"c"d gives b"c.
    /// </summary>
    private string GetStringInQuotas(string text)
    {
        int firstQuote = text.IndexOf('"');
        int lastQuote = text.LastIndexOf('"');
        string result = text.Substring(firstQuote + 1, lastQuote - firstQuote - 1);
        return result;
    }

    private void SetInfoPanelActivity(bool isActive)
    {
        _infoPanel.SetActive(isActive);
    }

    /// <summary>
    /// Returns false when the pool has no more-info window controller.
    /// </summary>
    private bool IsMoreInfoWindowActive()
    {
        BaseWindowController moreInfoWindowController =
            WindowsPool.Instance.GetWindowControllerByType(WindowType.MoreInfoWindow);
        return moreInfoWindowController != null && moreInfoWindowController.IsActive();
    }

    /// <summary>
    /// Works as a toggle: it closes an open more-info window, otherwise it asks for one through a
    /// notification.
    /// </summary>
    private void HandleShowInfoButtonClick(ViewPresenter button)
    {
        if (IsMoreInfoWindowActive())
        {
            WindowsPool.Instance.HideWindowsWithTypes(WindowType.MoreInfoWindow);
            return;
        }

        // The values are the current stats in the order strength, intelligence, speed, charisma,
        // which differs from the order the bars are filled in.
        List<string> values = new List<string>
        {
            _celebrity.Controller.Strength.Value.ToString(),
            _celebrity.Controller.Intelligence.Value.ToString(),
            _celebrity.Controller.Speed.Value.ToString(),
            _celebrity.Controller.Charisma.Value.ToString()
        };

        MoreInfoWindowGroup.eType type = MoreInfoWindowGroup.eType.Character;

        // The keys "rect", "type" and "values" carry the anchor rect, the Character group type and
        // the stat strings.
        var data = new Hashtable
        {
            {"rect", _infoWindowRectTransform},
            {"type", type},
            {"values", values}
        };
        
        var notification = new Notification(this,
            data);
        
        NotificationCenter.Instance.PostNotification("MoreInfoOpenNotification", notification);
    }
}
