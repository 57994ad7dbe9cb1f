/*
 * Presents a manual trade with a customer: customer and staff stats as bars, the demanded strain
 * in a speech bubble and a jar, stock and prices, and a trading panel whose yes buttons depend on
 * the state. Controllers push data through the Update and Set methods and attach their handlers to
 * the sure, yes, no and reset buttons. A click on any of the five listed buttons also raises
 * OnUserActionEvent; this wiring is made in OnEnable and removed in OnDisable. Sure-button
 * handlers are wrapped so that OnSureButtonClicked fires after them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlantsModels;

public class ManualTradingWindowPresenter : UIDataViewPresenter
{
    /// <summary>
    /// SetState shows the trading panel only for IntroAvailable, TradingAvailable and NoGoods. The
    /// other states leave every state panel hidden.
    /// </summary>
    public enum ManualTradingState
    {
        IntroAvailable,
        IntroAlternative,
        TradingAvailable,
        TradingAlternative,
        NoGoods
    }

    public event Action OnUserActionEvent;

    /// <summary>
    /// A public delegate field, not an event. It is invoked after each wrapped sure-button handler.
    /// </summary>
    public System.Action OnSureButtonClicked;
    public event Action<PlantStrain> OnPlantStrainChangedEvent;

    [SerializeField]
    private UIProgressBarPresenter _progressBarPresenter;

    [Header("Customer Info")]
    [SerializeField]
    private Image _customerAvatar;
    [SerializeField]
    private Image _customerSmile;
    [SerializeField]
    private Image _celebrityStar;
    [SerializeField]
    private UILabelPresenter _customerName;

    [SerializeField]
    private UIProgressBarPresenter _customerStrength;
    [SerializeField]
    private UIProgressBarPresenter _customerIntelligence;
    [SerializeField]
    private UIProgressBarPresenter _customerSpeed;
    [SerializeField]
    private UIProgressBarPresenter _customerCharisma;

    [SerializeField]
    private UIButtonPresenter _setDefauldDataBtn;

    [Header("Staff Info")]
    [SerializeField]
    private UIPanelPresenter _staffPanel;
    [SerializeField]
    private Image _staffAvatar;
    [SerializeField]
    private Image _staffStar;
    [SerializeField]
    private UILabelPresenter _staffName;

    [SerializeField]
    private UIProgressBarPresenter _staffStrength;
    [SerializeField]
    private UIProgressBarPresenter _staffIntelligence;
    [SerializeField]
    private UIProgressBarPresenter _staffSpeed;
    [SerializeField]
    private UIProgressBarPresenter _staffCharisma;

    [Header("No Staff Info")]
    [SerializeField]
    private UIPanelPresenter _noStaffPanel;
    [SerializeField]
    private UILabelPresenter _noStaffText;

    [Header("Jar")]
    [SerializeField]
    private JarPresenter _jar;

    [Header("State Panels")]
    [SerializeField]
    private UIPanelPresenter _introductionPanel;
    [SerializeField]
    private UIPanelPresenter _introductionWarningPanel;
    [SerializeField]
    private UIPanelPresenter _tradingPanel;

    [Header("Trading Info")]
    [SerializeField]
    private UILabelPresenter _tradingBubbleText;
    [SerializeField]
    private UILabelPresenter _tradingBubbleCountText;
    [SerializeField]
    private Image _tradingBubblePlantStrainIco;
    [SerializeField]
    private UILabelPresenter _tradingItemCountText;
    [SerializeField]
    private UILabelPresenter _tradingPerItemPrice;
    [SerializeField]
    private UILabelPresenter _tradingTotalPrice;
    [SerializeField]
    private UILabelPresenter _inStocktemCount;

    [Header("Buttons")]
    [SerializeField]
    private UIButtonPresenter _sureButton;
    [SerializeField]
    private UILabelPresenter _introductionButtonYesText;

    [SerializeField]
    private UIButtonPresenter _nopeButton;

    [SerializeField]
    private UIButtonPresenter _tradingButtonYes;
    [SerializeField]
    private UIButtonPresenter _tradingButtonYesWithoutPrice;
    [SerializeField]
    private UIButtonPresenter _tradingButtonNo;

    private ManualTradingState _currentState;
    /// <summary>
    /// Buttons whose clicks are forwarded to OnUserActionEvent. The list is refilled on each enable
    /// and emptied on disable.
    /// </summary>
    private List<UIButtonPresenter> _listOfButtons;

    private List<PlantStrain> _alternativePlantStrains;
    private PlantStrain _currentPlantStrain;
    /// <summary>
    /// Position in _alternativePlantStrains. It wraps around at both ends.
    /// </summary>
    private int _indexOfPlantStrain;

    /// <summary>
    /// Maps each handler passed to SubscribeNextButton to a stack of the wrappers made for it. An
    /// anonymous wrapper can only be detached through its stored reference. Subscribing the same
    /// handler twice stores two wrappers, and each unsubscribe removes the newest one.
    /// </summary>
    private readonly Dictionary<UIButtonCommand.OnClickedHandler, List<UIButtonCommand.OnClickedHandler>> _sureButtonWrappers =
        new Dictionary<UIButtonCommand.OnClickedHandler, List<UIButtonCommand.OnClickedHandler>>();

    public ManualTradingState CurrentState
    {
        get { return _currentState; }
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
    }

    /// <summary>
    /// Reset is called before the bar's SetProgress is bound, so later changes to the property
    /// drive the bar.
    /// </summary>
    public void SetWaitingPercent(FloatProperty waitingPercent)
    {
        waitingPercent.Reset();
        waitingPercent.Bind<float>(_progressBarPresenter.SetProgress);
    }

    /// <summary>
    /// All state panels and the sure button are hidden first, then the layout for the new state is
    /// shown. NoGoods swaps the priced yes button for the one without a price and also makes the
    /// priced button non-interactable.
    /// </summary>
    public void SetState(ManualTradingState state)
    {
        _currentState = state;
        _introductionPanel.Hide();
        _introductionWarningPanel.Hide();
        _tradingPanel.Hide();
        _sureButton.Hide();
        switch (state)
        {
            case ManualTradingState.IntroAvailable:
            case ManualTradingState.TradingAvailable:
                _tradingPanel.Show();
                _tradingButtonYes.GetButton().interactable = true;
                _tradingButtonYes.Show();
                _tradingButtonYesWithoutPrice.Hide();
                break;
            case ManualTradingState.NoGoods:
                _tradingPanel.Show();
                _tradingButtonYes.GetButton().interactable = false;
                _tradingButtonYes.Hide();
                _tradingButtonYesWithoutPrice.Show();
                break;
        }
    }

    /// <summary>
    /// Stats are divided by 10 for the bars, so a strength of 7 shows as 0.7. The method also
    /// subscribes to the customer's Post changes and fills the bubble from the customer's demand.
    /// </summary>
    public void UpdateCustomerInfo(CustomerContext customer)
    {
        customer.Human.Post.ValueChanged += Customer_Post_ValueChanged;
        _customerAvatar.sprite = customer.Avatar;
        _customerName.SetText(customer.Human.DisplayName, true);
        _customerStrength.SetProgress(customer.Strength / 10f);
        _customerSpeed.SetProgress(customer.Speed / 10f);
        _customerIntelligence.SetProgress(customer.Intelligence / 10f);
        _customerCharisma.SetProgress(customer.Charisma / 10f);
        if (customer.IsCelebrity)
            ShowCelebrityStar();
        else
            HideCelebrityStar();
        SetTradingBubbleText(customer.Demand.Strain.StrainName, customer.Demand.Quantity);
    }

    private void Customer_Post_ValueChanged(HumanCharacteristic.Post post)
    {
        // Any Post other than the enum default hides the window.
        if (post != default(HumanCharacteristic.Post))
        {
            Hide();
        }
    }

    public void UpdateStaffInfo(IHuman employee)
    {
        if (employee == null)
        {
            // A MaxTeamSize of zero picks the locked-staff message. Any positive size picks the
            // hire prompt.
            string errSrt = Game.Controller.User.Employees.MaxTeamSize.Value > 0 ?
                "Hire a staff member to assign him to the shop" :
                "Staff unlocks at 5th level";
            _noStaffText.SetText(errSrt);
            _noStaffPanel.Show();
        }
        else
        {
            _noStaffPanel.Hide();
            var presenter = employee.GetPresenter();
            _staffAvatar.sprite = presenter.FullSizeAvatarSprite;
            _staffName.SetText(presenter.DisplayName, true);
            _staffStrength.SetProgress(presenter.Controller.Strength.Value / 10f);
            _staffSpeed.SetProgress(presenter.Controller.Speed.Value / 10f);
            _staffIntelligence.SetProgress(presenter.Controller.Intelligence.Value / 10f);
            _staffCharisma.SetProgress(presenter.Controller.Charisma.Value / 10f);

            // Uses the same _celebrityStar as UpdateCustomerInfo, so whichever of the two methods
            // runs last decides whether the star shows.
            if (presenter.Controller.Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
                ShowCelebrityStar();
            else
                HideCelebrityStar();
        }
    }

    public void UpdateStrainInfo(PlantStrain plantStrain)
    {
        _jar.UpdateSpritesColor(plantStrain);
        _tradingBubblePlantStrainIco.sprite = plantStrain.GetStrainIcon();
    }

    public void SetMaxCountValue(int maxCountValue)
    {
        // Zero stock hides the jar's contents layers, and the count label shows the raw number.
        _jar.SetEmpty(maxCountValue == 0);
        _inStocktemCount.SetText(maxCountValue.ToString());
    }

    public void SetDefaultCountValue(int countValue)
    {
    }

    public void SetMaxPriceValue(int maxPriceValue)
    {
    }

    public void SetDefaultPriceValue(int priceValue)
    {
         _tradingPerItemPrice.SetText(priceValue.ToString());
    }

    public void SettradingTotalPrice(int totalPrice)
    {
        _tradingTotalPrice.SetText(totalPrice.ToString());
    }

    public void SetProgress(float progress)
    {
        _progressBarPresenter.SetProgress(progress);
    }

    /// <summary>
    /// The sure button gets a wrapper that calls the handler with _sureButton as the sender and
    /// then OnSureButtonClicked. The priced yes button gets the handler directly, with no
    /// OnSureButtonClicked call.
    /// </summary>
    public void SubscribeNextButton(UIButtonCommand.OnClickedHandler handler)
    {
        UIButtonCommand.OnClickedHandler wrapper = delegate 
        {
            handler(_sureButton);

            if (OnSureButtonClicked != null)
            {
                OnSureButtonClicked();
            }
        };
        List<UIButtonCommand.OnClickedHandler> wrappers;
        if (!_sureButtonWrappers.TryGetValue(handler, out wrappers))
        {
            wrappers = new List<UIButtonCommand.OnClickedHandler>();
            _sureButtonWrappers[handler] = wrappers;
        }
        wrappers.Add(wrapper);
        _sureButton.Command().Clicked += wrapper;
        _tradingButtonYes.Command().Clicked += handler;
    }

    /// <summary>
    /// Pops the newest wrapper stored for this handler, removes the dictionary entry once its stack
    /// is empty, and detaches the handler from the priced yes button.
    /// </summary>
    public void UnsubscribeNextButton(UIButtonCommand.OnClickedHandler handler)
    {
        _sureButton.Command().Clicked -= handler;
        List<UIButtonCommand.OnClickedHandler> wrappers;
        if (_sureButtonWrappers.TryGetValue(handler, out wrappers) && wrappers.Count > 0)
        {
            var wrapper = wrappers[wrappers.Count - 1];
            wrappers.RemoveAt(wrappers.Count - 1);
            if (wrappers.Count == 0)
            {
                _sureButtonWrappers.Remove(handler);
            }
            _sureButton.Command().Clicked -= wrapper;
        }
        _tradingButtonYes.Command().Clicked -= handler;
    }

    public void SubscribeBreakButton(UIButtonCommand.OnClickedHandler handler)
    {
        _nopeButton.Command().Clicked += handler;
        _tradingButtonNo.Command().Clicked += handler;
    }

    public void UnsubscribeBreakButton(UIButtonCommand.OnClickedHandler handler)
    {
        _nopeButton.Command().Clicked -= handler;
        _tradingButtonNo.Command().Clicked -= handler;
    }

    public void SubscribeResetToDefaultBtn(UIButtonCommand.OnClickedHandler handler)
    {
        _setDefauldDataBtn.Command().Clicked += handler;
    }

    public void UnsubscribeResetToDefaultBtn(UIButtonCommand.OnClickedHandler handler)
    {
        _setDefauldDataBtn.Command().Clicked -= handler;
    }

    public void SetEmojiSprite(Sprite emojiSprite)
    {
        _customerSmile.sprite = emojiSprite;
    }

    private void ShowCelebrityStar()
    {
        _celebrityStar.gameObject.SetActive(true);
    }

    private void HideCelebrityStar()
    {
        _celebrityStar.gameObject.SetActive(false);
    }        

    /// <summary>
    /// The strain name is shown in upper case. The count is formatted as "3 x" and written to both
    /// the bubble and the item count label.
    /// </summary>
    public void SetTradingBubbleText(string plantStrainName, int count)
    {
        var strain = plantStrainName;
        var text = string.Format("{0} x", count.ToString());
        _tradingBubbleText.SetText(strain.ToUpper());
        _tradingBubbleCountText.SetText(text);
        _tradingItemCountText.SetText(text);
    }

    /// <summary>
    /// Clearing first keeps OnUserActionHandler from being attached twice to a button.
    /// </summary>
    private void OnEnable()
    {
        ClearListOfButtons(); //for safety

        InitListOfButtons();
    }

    private void OnDisable()
    {
        ClearListOfButtons();
    }

    /// <summary>
    /// The list is reused across enable cycles. Each of the five buttons gets OnUserActionHandler
    /// on its command.
    /// </summary>
    private void InitListOfButtons()
    {
        if (_listOfButtons == null)
        {
            _listOfButtons = new List<UIButtonPresenter>();
        }
        _listOfButtons.Add(_sureButton);
        _listOfButtons.Add(_nopeButton);
        _listOfButtons.Add(_setDefauldDataBtn);
        _listOfButtons.Add(_tradingButtonYes);
        _listOfButtons.Add(_tradingButtonNo);
        for (int i = 0; i < _listOfButtons.Count; i++)
        {
            _listOfButtons[i].Command().Clicked += OnUserActionHandler;
        }
    }

    private void ClearListOfButtons()
    {
        // Before the first enable the list is null, so there is nothing to detach.
        if (_listOfButtons == null)
        {
            return;
        }
        for (int i = 0; i < _listOfButtons.Count; i++)
        {
            _listOfButtons[i].Command().Clicked -= OnUserActionHandler;
        }
        _listOfButtons.Clear();
    }

    /// <summary>
    /// Raises OnUserActionEvent with no sender button.
    /// </summary>
    private void OnValueChangedAction()
    {
        OnUserActionHandler(null);
    }

    private void OnUserActionHandler(ViewPresenter button)
    {
        if (OnUserActionEvent != null)
        {
            OnUserActionEvent();
        }
    }

    /// <summary>
    /// A non-empty list resets the selection to its first strain and redraws the jar and bubble
    /// icon. A null or empty list keeps the current selection.
    /// </summary>
    public void SetAlternativePlantStrains(List<PlantStrain> plantStrains)
    {
        _alternativePlantStrains = plantStrains;
        UpdatePlantStrainSelectButton();
    }

    /// <summary>
    /// Moves forward with wrap-around: with 3 strains, index 2 goes to 0. This raises
    /// OnPlantStrainChangedEvent but does not call UpdateStrainInfo itself.
    /// </summary>
    private void OnNextPlantSelected(ViewPresenter button)
    {
        if (_alternativePlantStrains == null)
        {
            return;
        }

        _indexOfPlantStrain++;
        if (_indexOfPlantStrain >= _alternativePlantStrains.Count)
        {
            _indexOfPlantStrain = 0;
        }

        _currentPlantStrain = _alternativePlantStrains[_indexOfPlantStrain];

        PlantStrainChanged(_currentPlantStrain);
    }

    /// <summary>
    /// Moves backward with wrap-around: with 3 strains, index 0 goes to 2.
    /// </summary>
    private void OnPreviousPlantSelected(ViewPresenter button)
    {
        if (_alternativePlantStrains == null)
        {
            return;
        }

        _indexOfPlantStrain--;
        if (_indexOfPlantStrain < 0)
        {
            _indexOfPlantStrain = _alternativePlantStrains.Count - 1;
        }

        _currentPlantStrain = _alternativePlantStrains[_indexOfPlantStrain];

        PlantStrainChanged(_currentPlantStrain);
    }

    private void PlantStrainChanged(PlantStrain plantStrain)
    {
        if (OnPlantStrainChangedEvent != null)
        {
            OnPlantStrainChangedEvent(plantStrain);
        }
    }

    private void UpdatePlantStrainSelectButton()
    {
        if (_alternativePlantStrains == null || _alternativePlantStrains.Count == 0)
        {
            return;
        }

        _indexOfPlantStrain = 0;
        _currentPlantStrain = _alternativePlantStrains[_indexOfPlantStrain];
        UpdateStrainInfo(_currentPlantStrain);
    }

    /// <summary>
    /// MONO BEHAVIOUR:
    /// </summary>
    private void Update()
    {
        // Every frame in NoGoods, the priced yes button is made non-interactable again if anything
        // has re-enabled it since SetState.
        if(_currentState == ManualTradingState.NoGoods)
        {
            if(_tradingButtonYes.GetButton().interactable)
            {
                _tradingButtonYes.GetButton().interactable = false;
            }
        }
    }
}
