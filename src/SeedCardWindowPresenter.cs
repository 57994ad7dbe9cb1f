/*
 * Shows one plant strain's seed card: stats, price, seeds in stock, and buttons to buy a seed or
 * toggle a more-info popup. UpdateUiData must run before Show, because Show builds the buy button
 * id and price from the strain that UpdateUiData stores. The stock label stays live through a
 * subscription to the held seed's Count changes, swapped by SetSeed. Show and Hide pair the button
 * click subscriptions. Hide plays a payment sound if a purchase changed the stock while the card
 * was open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeedCardWindowPresenter : UIDataViewPresenter, IHasIdentifier, IInteractable
{
	private const string kSeedCardWindowPresenterKey = "kSeedCardWindowPresenterKey"; 
	private const string kBuyButtonPrefix = "seed_buy_button_";

	[SerializeField] private UILabelPresenter _strainName;
	[SerializeField] private Image _ripeStrainIcon;

	[Header("Stats")]
	[SerializeField] private UILabelPresenter _strength;
	[SerializeField] private UILabelPresenter _success;
	[SerializeField] private UILabelPresenter _growTime;
	[SerializeField] private UILabelPresenter _cureEffect;

	[Header("In Stock")]
	[SerializeField] private UILabelPresenter _seedCountInStock;
	
	[Header("Price Panel")]
	[SerializeField] private UIButtonPresenter _buyButton;
	[SerializeField] private UILabelPresenter _price;

	[Header("Rarity Sprites")]
	[SerializeField]private Image _backRaritySprite;
	[SerializeField]private Image _lineRaritySprite;
	[SerializeField]private Image _frameRaritySprite;
	[SerializeField]private ItemCollectionElementSpriteHelper _spriteHelper;

	[Header("Market Data")]
	[SerializeField] private GameObject _buttonPanel;
	[SerializeField] private GameObject _inStockPanel;

	[Header("Info Window Data")]
	[SerializeField] private UIButtonPresenter _showInfoButton;
	[SerializeField] private RectTransform _infoWindowRectTransform;

	/// <summary>
	/// Registered with Game.Interaction in Awake and starts true. HideSeedCardWindow does nothing
	/// while this is false.
	/// </summary>
	private readonly Property<bool, IInteractable> _isInteractive;
	public Property<bool, IInteractable> IsInteractive {get { return _isInteractive; }}
	private PlantsModels.PlantStrain _plantStrain;
	private PlantsModels.PlantSeed _stockSeed;
	/// <summary>
	/// Set when a buy changes the stock count, cleared by UpdateUiData, and read by Hide to decide
	/// on the payment sound.
	/// </summary>
	private bool _wasPurchase;
	public string Id {get {return kSeedCardWindowPresenterKey;}}

	public SeedCardWindowPresenter()
	{
		_isInteractive = new Property<bool, IInteractable>(this, true);
	}

	protected void Awake()
	{
		Game.Interaction.Register(this);
	}
	
	public override void Show()
	{
		base.Show();
		// Removing before adding keeps a handler from being attached twice when Show runs
		// repeatedly.
		_buyButton.Command().Clicked -= HandleOnBuyButtonClick;
		_buyButton.Command().Clicked += HandleOnBuyButtonClick;
		UpdatePriceLabel();
		var resComponent = _buyButton.GetComponent<ResourceComponent>();
		// For example, strain "X" gives the id "seed_buy_button_X", which the resource component
		// and the button share.
		resComponent.Id = kBuyButtonPrefix + _plantStrain.StrainName;
		_buyButton.Id = resComponent.Id;
		_buyButton.IsInteractive.Set(true);

		_showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
		_showInfoButton.Command().Clicked += HandleShowInfoButtonClick;
	}
	
	public override void Hide()
	{
		_buyButton.Command().Clicked -= HandleOnBuyButtonClick;
		// The sound plays only if the object is still active and a purchase since the last
		// UpdateUiData changed the stock.
		if (gameObject.activeSelf && _wasPurchase)
		{
			MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Payment", false, 0);
		}
		
		_showInfoButton.Command().Clicked -= HandleShowInfoButtonClick;
		base.Hide();
	}
	
	public void UpdateUiData(PlantsModels.PlantStrain plantStrain, bool needShowMarketPanel = true)
	{
		if (needShowMarketPanel)
		{
			ShowMarketPanel();
		}
		else
		{
			HideMarketPanel();
		}

		_wasPurchase = false;
		_plantStrain = plantStrain;
		// A null seed is handled and shows 0 in stock.
		SetSeed(Game.Controller.User.Planting.GetSeed(plantStrain));
		_strainName.SetText(plantStrain.StrainName);
		_ripeStrainIcon.sprite = plantStrain.GetRipeStrainIcon();
		_strength.SetText(plantStrain.Strength.ToString());
		_success.SetText(plantStrain.Successful.ToString());
		_growTime.SetText(Formating.TimeToString(plantStrain.GrowTime));
		_cureEffect.SetText(plantStrain.Effect.ToString());
		
		UpdateSeedsInStockLabel();
		UpdatePriceLabel();
	}

	private void UpdateSeedsInStockLabel()
	{
		var stockCount = _stockSeed == null ? 0 : _stockSeed.Count.Value;
		_seedCountInStock.SetText(stockCount.ToString());
	}

	private void UpdatePriceLabel()
	{
		_price.SetText(Formating.MoneyToString(_plantStrain.SeedPrice));
	}

	public void HideSeedCardWindow()
	{
		if (_isInteractive.Value)
		{
			// The popup is closed together with the card whenever it is open.
			if (IsMoreInfoWindowActive())
			{
				MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new[] { WindowType.MoreInfoWindow });
			}
			
			MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new[] { WindowType.SeedCardWindow });
		}
	}

	private void HandleOnBuyButtonClick(ViewPresenter button)
	{
		// The count before buying is compared with the result, so a buy that leaves the count
		// unchanged is not treated as a purchase. For example, stock 2 and a returned count of 3
		// sets the flag. A count of 2 or a null seed leaves the flag unchanged, and the flag stays
		// set if an earlier buy already set it.
		var stockCount = _stockSeed == null ? 0 : _stockSeed.Count.Value;
		var seed = Game.Controller.User.Planting.BuySeed(_plantStrain, 1);
		_wasPurchase = _wasPurchase || seed != null && seed.Count.Value != stockCount;
		SetSeed(seed);
		UpdateSeedsInStockLabel();
	}

	private void SetSeed(PlantsModels.PlantSeed seed)
	{
		// If the seed object is the same, nothing needs rewiring. Otherwise the old seed's handler
		// is removed before the new one is hooked, so only the current seed updates the label.
		if (seed == _stockSeed)
		{
			return;
		}
		
		if (_stockSeed != null)
		{
			_stockSeed.Count.Changed -= UpdateSeedsInStockLabel;
		}

		_stockSeed = seed;
		if (_stockSeed != null)
		{
			_stockSeed.Count.Changed += UpdateSeedsInStockLabel;
		}
	}
	
	private void ShowMarketPanel()
	{
		_buttonPanel.SetActive(true);
	}
	
	private void HideMarketPanel()
	{
		_buttonPanel.SetActive(false);
	}

	private bool IsMoreInfoWindowActive()
	{
		var moreInfoWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.MoreInfoWindow);
		var isMoreInfoWindowActive = moreInfoWindowController != null && moreInfoWindowController.IsActive();
		return isMoreInfoWindowActive;
	}

	private void HandleShowInfoButtonClick(ViewPresenter button)
	{
		// The button works as a toggle: a press while the popup is open only closes it.
		if (IsMoreInfoWindowActive())
		{
			MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new[] { WindowType.MoreInfoWindow });

			return;
		}

		// The values go in this order: strength, success, rounded base product price, grow time
		// and effect. They are posted under "values", alongside the anchor rect under "rect" and
		// the Weed type under "type".
		var cardValues = new List<string>();
		cardValues.Add(_plantStrain.Strength.ToString());
		cardValues.Add(_plantStrain.Successful.ToString());
		cardValues.Add(Mathf.RoundToInt(_plantStrain.ProductBasePrice).ToString());
		cardValues.Add(Formating.TimeToString(_plantStrain.GrowTime));
		cardValues.Add(_plantStrain.Effect.ToString());

		var obj = new Hashtable();
		obj.Add("rect",_infoWindowRectTransform);
		obj.Add("type",MoreInfoWindowGroup.eType.Weed);
		obj.Add("values",cardValues);
		var notification = new NotificationScripts.Notification(this, obj);
		NotificationScripts.NotificationCenter.Instance.PostNotification(
			"MoreInfoOpenNotification",
			notification);
	}
}
