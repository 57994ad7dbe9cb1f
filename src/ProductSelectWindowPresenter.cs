/*
 * Drives a seed-selection grid inside a custom scroll view. SetPlants resizes the pool of
 * PlantsBtnPresenter slots in rows of three, fills the slots with the given seeds and updates the
 * "count/slots" label. Select, or a slot's Selected event, fills the detail panel with a strain's
 * stats and successful-chance buff. Show attaches the slot and info-button handlers and Hide
 * detaches them; slots the scroll view adds later are wired when they are created. A use panel is
 * attached to the selected slot only while that slot lies inside the scroll content area, and it
 * is hidden when the first slot moves. The more-info popup is opened by a notification that
 * carries the values currently shown.
 */
using Core.Messaging;
using System.Collections.Generic.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlantsModels;
using static Game;
using NotificationScripts;
using System.Collections;

/// <summary>
/// Unity adds a CustomUiScrollView to this object if it has none, but sizing and position checks go
/// through the serialized _customScroll reference.
/// </summary>
[RequireComponent(typeof(CustomUiScrollView))]
public class ProductSelectWindowPresenter : UIDataViewPresenter
{
    /// <summary>
    /// Slot pool in display order. Seeds are assigned by index and GetSlotSelectedPlant returns an
    /// index into it; OnAddScrollItem appends to it and OnRemoveScrollItem drops from it.
    /// </summary>
    [SerializeField] protected List<PlantsBtnPresenter> _productBtns;

    [SerializeField] protected Text _strainsCount;
    [SerializeField] protected Text _strength;
    [SerializeField] protected Text _growTime;
    [SerializeField] protected Text _succesful;
    [SerializeField] protected Text _cure;
    [SerializeField] protected Text _price;
    [SerializeField] protected Text _plantName;
    [SerializeField] protected Text _plantSubTitle;
    [SerializeField] protected Image _plantImage;

    [SerializeField] protected Text _strengthBuff;
    [SerializeField] protected Text _growTimeBuff;
    [SerializeField] protected Text _succesfulBuff;

    [SerializeField] protected Image _strengthBuffImage;
    [SerializeField] protected Image _growTimeBuffImage;
    [SerializeField] protected Image _succesfulBuffImage;

    [SerializeField] private GameObject _avatar;

    [SerializeField] private GameObject _seedShopInfoPanel;
    [SerializeField] private UIButtonPresenter _shopButton;
    [SerializeField] private int _slotBeforeCloseShop;
    [SerializeField] private CustomUiScrollView _customScroll;
    /// <summary>
    /// Set only in OnSelected and never cleared here, so it can still point at a slot that has
    /// since been deselected or emptied.
    /// </summary>
    private PlantsBtnPresenter _selectedPlant;

    [Header("Use Button")]
    [SerializeField] private PSPUsePanelPresenter _usePanelPresenter;

    [Header("Rarity Colors")]
    [SerializeField] private Color _commonColor;
    [SerializeField] private Color _specialColor;
    [SerializeField] private Color _rareColor;

    [Header("Info Window Data")]
    [SerializeField] private UIButtonPresenter _showInfoButton;
    [SerializeField] private RectTransform _infoWindowRectTransform;
    [SerializeField] private GameObject _strainCounterPanel;

    /// <summary>
    /// Last non-null buffs given to UpdateBuffs, reapplied whenever the description changes; while
    /// it is null the buff label just mirrors the base range.
    /// </summary>
    private Buffs _currentBuffs;

    /// <summary>
    /// Fewer seeds than this shrink the pool straight back to six slots; the pool grows and shrinks
    /// in steps of _itemsInRow.
    /// </summary>
    private const int _minPresenterCount = 6;
    private const int _itemsInRow = 3;

    /// <summary>
    /// Movements of the first slot shorter than _minDelta or longer than _maxDelta are ignored by
    /// HandleOnSlotTransformChanged.
    /// </summary>
    [SerializeField] private float _minDelta = 0.025f;
    [SerializeField] private float _maxDelta = 50f;

    /// <summary>
    /// Seed count from the previous SetPlants call; starts at 0, so a first call with no seeds
    /// returns early and does not hide the use panel.
    /// </summary>
    private int _nStrains;

    /// <summary>
    /// Kept as numbers beside the label text so the buff range and the info window can reuse them;
    /// _demandValue is the rounded base price.
    /// </summary>
    private int _succesfulValue;
    private int _succesfulBonusValue;
    private int _demandValue;

    private Sprite _defaultPlantImage;

    /// <summary>
    /// Set by OnSelected; the next OnClicked only clears it and returns.
    /// </summary>
    private bool _justSelected = false;

    #region Public methods

    public PlantsBtnPresenter SelectedPlant
    {
        get { return _selectedPlant; }
    }
    public PSPUsePanelPresenter UsePanelPresenter
    {
        get { return _usePanelPresenter; }
    }

    public override void Init()
    {
        base.Init();
        _usePanelPresenter.Init();
    }

    public override void Show()
    {
        base.Show();

        _seedShopInfoPanel.SetActive(true);

        // Removing before adding keeps each handler attached once even if Show runs repeatedly.
        for (int i = 0; i < _productBtns.Count; i++)
        {
            var button = _productBtns[i].Command();
            button.Clicked -= OnClicked;
            button.Selected -= OnSelected;
            button.Clicked += OnClicked;
            button.Selected += OnSelected;
        }
        // Only the first slot's transform is watched; the count check avoids indexing an empty
        // pool.
        if (_productBtns.Count > 0) {
            _productBtns[0].OnTransformChangedEvent += HandleOnSlotTransformChanged;
        }
        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
        _showInfoButton.Command().Clicked += HandleShowInfoButtonClick;
        

    }

    /// <summary>
    /// Clears every slot's highlight and detaches what Show attached; _selectedPlant and the detail
    /// labels keep their values.
    /// </summary>
    public override void Hide()
    {
        for (int i = 0; i < _productBtns.Count; i++)
        {
            _productBtns[i].SetSelected(false);
            var button = _productBtns[i].Command();
            button.Clicked -= OnClicked;
            button.Selected -= OnSelected;
        }
        if (_productBtns.Count > 0) {
            _productBtns[0].OnTransformChangedEvent -= HandleOnSlotTransformChanged;
        }
        _showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
    }

    public void SetPlants(IReadonlyCollection<PlantSeed> strains)
    {
        UpdateScrollItem(strains);
        // Uses the slot count after UpdateScrollItem has resized the pool, e.g. 4 seeds with 6
        // slots gives "4/6".
        _strainsCount.text = strains.Count + "/" + _productBtns.Count;

        // With an unchanged count the selection is kept. On a change, a non-empty list clears all
        // highlights and hides the use panel, and an empty list only hides the use panel; the
        // detail panel keeps showing the previous strain.
        if (_nStrains == strains.Count)
            return;
        
        _nStrains = strains.Count;
        if (strains.Count > 0) {
            DeselectAllButtons();
        } else {
            _usePanelPresenter.Hide();
        }
    }

    /// <summary>
    /// Null shows the "Empty" placeholders. Otherwise it shows the strain's stats with no slot
    /// highlighted, and _selectedPlant is left unchanged.
    /// </summary>
    public void Select(PlantStrain strain)
    {
        if (strain == null)
        {
            SetNoneData();
            DeselectAllButtons();
            return;
        }

        DeselectAllButtons();
        UpdateDescription(strain);
    }

    #endregion

    private void DeselectAllButtons()
    {
        for (int i = 0; i < _productBtns.Count; i++)
        {
            _productBtns[i].SetSelected(false);
        }
        _usePanelPresenter.Hide();
    }

    /// <summary>
    /// Avatars reach only the slots present at Awake, since OnAddScrollItem does not call
    /// SetAvatar. The shop-button handler stays for the object's lifetime, unlike the slot
    /// handlers.
    /// </summary>
    private void Awake()
    {
        SetAvatarHolder();
        _defaultPlantImage = _plantImage.sprite;
        _shopButton.Command().Clicked += OnShopButtonClick;
    }

    private void OnDestroy()
    {
        // Unity's overloaded null check skips a button that was already destroyed.
        if(_shopButton)
            _shopButton.Command().Clicked -= OnShopButtonClick;
    }

    private void OnClicked(ViewPresenter button)
    {
        // A click right after a selection only consumes the flag.
        if (_justSelected)
        {
            _justSelected = false;
            return;
        }
        var diller = (PlantsBtnPresenter)button;
        if (diller.PlantStrain == null)
            return;
    }
    /// <summary>
    /// Empty slots are ignored. The matched slot is highlighted and stored while every other slot
    /// is cleared; the use panel is attached only when that slot passes the content-rect check.
    /// Afterwards the strain name is posted on the global message bus and the detail panel is
    /// refreshed.
    /// </summary>
    private void OnSelected(ViewPresenter button)
    {
        var diller = (PlantsBtnPresenter)button;
        if (diller.PlantStrain == null)
            return;
        _justSelected = true;
        for (int i = 0; i < _productBtns.Count; i++)
        {
            if (_productBtns[i] == button)
            {
                _productBtns[i].SetSelected(true);
                _selectedPlant = diller;

                if (CheckIsSlotItemInContentRect()) {
                    _usePanelPresenter.AttachToPlantsBtnPresenter(_productBtns[i]);
                } else {
                    _usePanelPresenter.Hide();   
                }
                // Must follow the attach or hide call, because it reads
                // _usePanelPresenter.IsVisible.
                OnChangedSelectedState();
            }
            else
            {
                _productBtns[i].SetSelected(false);
            }
        }

        Messaging.GlobalMessageBus.Post(this, new SelectStrainMessage(diller.PlantStrain.StrainName));
        UpdateDescription(diller.PlantStrain);
        UpdateBuffs(_currentBuffs);
    }

    /// <summary>
    /// Returns 0 both for no selection and for a selection no longer in the pool, so 0 cannot tell
    /// these apart from the first slot.
    /// </summary>
    public int GetSlotSelectedPlant()
    {
        if (_selectedPlant == null)
            return 0;
        for (int i = 0; i < _productBtns.Count; i++)
        {
            if(_productBtns[i] == _selectedPlant)
            {
                return i;
            }
        }
        return 0;
    }

    private void UpdateDescription(PlantStrain selectedStrain)
    {
        _showInfoButton.gameObject.SetActive(true);

        _plantName.text = selectedStrain.StrainName;
        _plantSubTitle.text = selectedStrain.SubTitle;
        _plantSubTitle.color = GetSubTitleColor(selectedStrain);
        _plantImage.sprite = selectedStrain.GetStrainIcon();
        _strength.text = selectedStrain.Strength.ToString();
        _growTime.text = Formating.TimeToString(selectedStrain.GrowTime);
        _price.text = "$"+ selectedStrain.ProductBasePrice;
        _succesfulValue = selectedStrain.Successful;
        _succesfulBonusValue = selectedStrain.SuccessfulBonus;
        // Shows the base range, e.g. Successful 3 and SuccessfulBonus 2 give "3-5".
        _succesful.text = _succesfulValue + "-" + (_succesfulValue + _succesfulBonusValue);
        _cure.text = selectedStrain.Effect.ToString();

        // Example: a base price of 12.6 gives a demand value of 13.
        _demandValue = Mathf.RoundToInt((float)selectedStrain.ProductBasePrice);

        // Reapplied so the buff range is computed from the new strain's values.
        UpdateBuffs(_currentBuffs);

        // An open info window is refreshed with the new strain.
        if (IsMoreInfoWindowActive()) {
            ShowInfoWindow();
        }
    }

    private void SetNoneData()
    {
        _showInfoButton.gameObject.SetActive(false);

        // "Empty" also serves as the marker that makes ShowInfoWindow do nothing.
        _plantName.text = "Empty";
        _plantSubTitle.text = string.Empty;
        _strength.text = "0";
        _growTime.text = "0";
        _succesful.text = "0-0";
        _cure.text = "None";
        _price.text = "0";
        _plantImage.sprite = _defaultPlantImage;

        _succesfulValue = 0;
        _succesfulBonusValue = 0;

        // With both values zeroed, this hides the buff image and sets the buff text to "0-0".
        SetSeccesfulBuff(0);

        if (IsMoreInfoWindowActive()) {
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new WindowType[] { WindowType.MoreInfoWindow });
        }
    }

    /// <summary>
    /// Null keeps the previously stored buffs untouched. bonus starts at 0 and is passed by ref,
    /// and the int cast truncates it, e.g. 1.9 becomes 1.
    /// </summary>
    public void UpdateBuffs(Buffs buffs)
    {
        if (buffs == null) return;

        _currentBuffs = buffs;

        float bonus = 0f;

        buffs.TryAffectValue(GameConstants.BuffTypes.Building_SuccesfulBonus, ref bonus);

        SetSeccesfulBuff(((int)bonus));
    }
    /// <summary>
    /// A positive buff applies only when the strain's base value is at least 1, e.g. base 3, bonus
    /// 2 and buff 1 show "4-6". Otherwise only the image is deactivated, and the text shows the
    /// unbuffed range with its active state left as it was.
    /// </summary>
    private void SetSeccesfulBuff(int value)
    {
        if (value > 0 && _succesfulValue >= 1)
        {
            _succesfulBuff.gameObject.SetActive(true);
            _succesfulBuffImage.gameObject.SetActive(true);
            value += _succesfulValue;
            _succesfulBuff.text = value + "-" + (value + _succesfulBonusValue);
        }
        else 
        {
            _succesfulBuffImage.gameObject.SetActive(false);
            _succesfulBuff.text = _succesfulValue + "-" + (_succesfulValue + _succesfulBonusValue);
        }
    }

    private void SetAvatarHolder()
    {
        if (_avatar == null)
        {
            return;
        }
        for (int i = 0; i < _productBtns.Count; i++)
        {
            _productBtns[i].SetAvatar(_avatar);
        }
    }

    /// <summary>
    /// Hides the seed-shop info panel while the use panel is visible and the selected slot sits in
    /// the bottom band of the content. Hides the strain counter while it sits in the bottom-right
    /// corner; otherwise each panel is shown again.
    /// </summary>
    private void OnChangedSelectedState()
    {
        if (_usePanelPresenter.IsVisible && CheckIsSlotItemInBottomOfTheContentRect()) {
            _seedShopInfoPanel.SetActive(false);
        } else {
            _seedShopInfoPanel.SetActive(true);
        }

        if (_usePanelPresenter.IsVisible && CheckIsSlotItemInBottomRightCornerOfTheContentRect()) {
            _strainCounterPanel.SetActive(false);
        } else {
            _strainCounterPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Posts a notification with this window as sender and no payload.
    /// </summary>
    private void OnShopButtonClick(ViewPresenter button)
    {        
        var notification = new Notification(this);
        NotificationCenter.Instance.PostNotification("HandleOpenShopInCollectionWindow", notification);
    }
    /// <summary>
    /// With the default bounds, a movement of 0.01 is ignored, 10 hides a visible use panel, and 60
    /// is ignored.
    /// </summary>
    private void HandleOnSlotTransformChanged(Vector3 delta) 
    {
        float deltaS = delta.magnitude;
        if (deltaS < _minDelta || deltaS > _maxDelta) {
            return;
        }
        if (_usePanelPresenter.IsVisible) {
            _usePanelPresenter.Hide();
            OnChangedSelectedState();
        }
    }
    /// <summary>
    /// False when nothing is selected or the slot has no RectTransform; the numeric arguments are
    /// passed straight through to the scroll view.
    /// </summary>
    private bool CheckIsSlotItemInContentRect() 
    {
        if (_selectedPlant == null) {
            return false;
        }
        RectTransform cashedRect = _selectedPlant.transform.GetComponent<RectTransform>();
        if (cashedRect == null) {
            return false;
        }
        return _customScroll.CheckIsItemInContentRect(cashedRect, true, 0.42f, false);
    }
    /// <summary>
    /// Same guards as CheckIsSlotItemInContentRect; feeds the seed-shop panel decision in
    /// OnChangedSelectedState.
    /// </summary>
    private bool CheckIsSlotItemInBottomOfTheContentRect() 
    {
        if (_selectedPlant == null) {
            return false;
        }
        RectTransform cashedRect = _selectedPlant.transform.GetComponent<RectTransform>();
        if (cashedRect == null) {
            return false;
        }
        return _customScroll.CheckIsItemInBottomBorder(cashedRect, 0.45f);
    }
    /// <summary>
    /// Same guards; feeds the strain-counter decision in OnChangedSelectedState.
    /// </summary>
    private bool CheckIsSlotItemInBottomRightCornerOfTheContentRect() 
    {
        if (_selectedPlant == null) {
            return false;
        }
        RectTransform cashedRect = _selectedPlant.transform.GetComponent<RectTransform>();
        if (cashedRect == null) {
            return false;
        }
        return _customScroll.CheckIsItemInBottomRightCorner(cashedRect, 0.45f);
    }
    /// <summary>
    /// Only Special and Rare have their own colors; every other rarity gets _commonColor.
    /// </summary>
    private Color GetSubTitleColor(PlantStrain strain) 
    {
        switch(strain.Rarity) {
            case GameConstants.Rarity.Special: {
                    return _specialColor;
                }
            case GameConstants.Rarity.Rare: {
                    return _rareColor;
                }
            default: {
                    return _commonColor;
                }
        }
    }

    /// <summary>
    /// Every slot is emptied first so surplus slots end up blank, then the pool is resized, then
    /// seeds are placed in enumeration order. Seeds beyond the slot count are skipped by the k
    /// check.
    /// </summary>
    private void UpdateScrollItem(IReadonlyCollection<PlantSeed> strains) 
    {
        //Remove items inside cached buttons 
        for (int i = 0; i < _productBtns.Count; i++) {
            _productBtns[i].RemovePlantStrain();
        }

        CheckItemsCount(strains);
        int k = 0;
        foreach (var strain in strains) {
            if (k < _productBtns.Count) {
                _productBtns[k].SetPlantStrain(strain);
            }
            k++;
        }
    }
    private void SubscribeItems(PlantsBtnPresenter btn) 
    {
        var button = btn.Command();
        button.Clicked += OnClicked;
        button.Selected += OnSelected;
    }
    private void UnsubscribeItems(PlantsBtnPresenter btn)
    {
        var button = btn.Command();
        button.Clicked -= OnClicked;
        button.Selected -= OnSelected;
    }
    /// <summary>
    /// Callback from the scroll view for each new element. Detaching first keeps the handlers
    /// single, and appending keeps existing indices stable.
    /// </summary>
    private void OnAddScrollItem(GameObject item) 
    {
        var itemPresenter = item.GetComponentInChildren<PlantsBtnPresenter>();
        if (itemPresenter == null) {
            return;
        }
        UnsubscribeItems(itemPresenter);
        SubscribeItems(itemPresenter);
        _productBtns.Add(itemPresenter);
    }
    /// <summary>
    /// Detaches and empties the slot before dropping it from the pool, so a removed slot keeps
    /// neither a strain nor the handlers.
    /// </summary>
    private void OnRemoveScrollItem(GameObject item) 
    {
        var itemPresenter = item.GetComponentInChildren<PlantsBtnPresenter>();
        if (itemPresenter == null) {
            return;
        }
        UnsubscribeItems(itemPresenter);
        itemPresenter.RemovePlantStrain();
        _productBtns.Remove(itemPresenter);
    }
    /// <summary>
    /// Sizes the grid before it is filled. Example with fewer than 6 strains and 12 slots: remove
    /// 6. Example with 10 strains and 6 slots: ceil((10 - 6) / 3) = 2, times 3 gives 6, passed to
    /// AddPresenters. Example with 7 strains and 12 slots: (12 - 7) / 3 = 1, times 3 gives 3 to
    /// remove. Removal rounds down.
    /// </summary>
    private void CheckItemsCount(IReadonlyCollection<PlantSeed> strains) 
    {
        if (strains.Count < _minPresenterCount) {
            if (_productBtns.Count > _minPresenterCount) {
                int count = _productBtns.Count - _minPresenterCount;
                RemovePresenters(count);
            }
        } else if (strains.Count > _minPresenterCount) {
            // Grows only when seeds outnumber slots; equal counts change nothing.
            if (strains.Count > _productBtns.Count) {
                int numberOfAddedItems = Mathf.CeilToInt((strains.Count - _productBtns.Count)/(float)_itemsInRow);
                numberOfAddedItems *= _itemsInRow;
                AddPresenters(numberOfAddedItems);
            } else if(strains.Count < _productBtns.Count) {
                int numberOfItemsToRemove = (_productBtns.Count - strains.Count) / _itemsInRow;
                numberOfItemsToRemove *= _itemsInRow;
                RemovePresenters(numberOfItemsToRemove);
            }
        } else {
            // Exactly six seeds trim surplus in whole rows, e.g. 12 slots give (12 - 6) / 3 = 2
            // rows, so 6 slots are removed.
            if(strains.Count < _productBtns.Count) {
                int numberOfItemsToRemove = (_productBtns.Count - strains.Count) / _itemsInRow;
                numberOfItemsToRemove *= _itemsInRow;
                RemovePresenters(numberOfItemsToRemove);
            }
        }
    }
    /// <summary>
    /// Each pass hands the parent of the slot that is last at that moment to RemoveElement, so the
    /// next pass depends on OnRemoveScrollItem having dropped that slot from _productBtns.
    /// </summary>
    private void RemovePresenters(int count) 
    {
        for (int i = 0;i < count; i++) {
            var row = _productBtns[_productBtns.Count - 1].transform.parent;
            _customScroll.RemoveElement(row,OnRemoveScrollItem);
        }
    }
    /// <summary>
    /// New slots join _productBtns only through the OnAddScrollItem callback.
    /// </summary>
    private void AddPresenters(int count) 
    {
        for (int i = 0; i < count; i++) {
            _customScroll.AddScrollElement(OnAddScrollItem);
        }
    }
    private bool IsMoreInfoWindowActive() {
        var controller = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.MoreInfoWindow);
        return controller != null && controller.IsActive();
    }
    /// <summary>
    /// Toggles the popup: closes it if open, otherwise opens it.
    /// </summary>
    private void HandleShowInfoButtonClick(ViewPresenter button) {
        if (IsMoreInfoWindowActive()) {
            MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new WindowType[] { WindowType.MoreInfoWindow });
            return;
        }
        ShowInfoWindow();  
    }
    /// <summary>
    /// Order of values: strength text, base successful value without bonus or buff, demand value,
    /// grow-time text, effect text.
    /// </summary>
    private void ShowInfoWindow() 
    {
        if (_plantName.text == "Empty") {
            return;
        }
        List<string> valuesList = new List<string>();
        valuesList.Add(_strength.text);
        valuesList.Add(_succesfulValue.ToString());
        valuesList.Add(_demandValue.ToString());
        valuesList.Add(_growTime.text);
        valuesList.Add(_cure.text);

        Hashtable hashtable = new Hashtable();
        hashtable.Add("rect", _infoWindowRectTransform);
        hashtable.Add("type", MoreInfoWindowGroup.eType.Weed);
        hashtable.Add("values", valuesList);

        var notification = new Notification(this, hashtable);
        NotificationCenter.Instance.PostNotification("MoreInfoOpenNotification", notification);
    }
}
