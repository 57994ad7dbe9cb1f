/*
 * Shows one character's details in a window and lets the player edit that character: name, stats,
 * two equipment slots, a customer's demand bubble, hiring, firing, renaming and recon. UpdateHuman
 * loads a character and subscribes to its avatar changes, and Hide releases it. Between those two
 * calls the _human field is the target of every button handler. Item slot buttons raise events
 * that go back into the character's item list and the user's inventory. Renaming is split into
 * three steps: filtering while typing, a delayed submit after editing ends, and cancellation
 * through the Update loop or the overlay buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Linq;
using static GameConstants.Items;
using InventorySystem.Models;
using NotificationScripts;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoWindowPresenter : UIDataViewPresenter
{
	/// <summary>
	/// Maximum name length while typing, applied only when _isNeedToCutName is set and no tutorial
	/// is running.
	/// </summary>
	const int _characterLimit = 12;
	
	[Header("Person info")]
	[SerializeField]                private Text          _nameLabel;
	[SerializeField]                private Text          _professionLabel;
	[SerializeField]                private Image         _avatar;

	[Header("Stats")]
	[SerializeField]                private UIProgressBarPresenter _strengthProgressBar;
	[SerializeField]                private UIProgressBarPresenter _speedProgressBar;
	[SerializeField]                private UIProgressBarPresenter _intelligenceProgressBar;
	[SerializeField]                private UIProgressBarPresenter _charismaProgressBar;

	[Header("Items")]
	[SerializeField]                private Sprite        _crewClothesDefaultSprite;
	[SerializeField]                private Sprite        _customerClothesDefaultSprite;
	[SerializeField]                private CharacterItemButtonPresenter[]    _items;

	[Header("SpeechBubble")]
	[SerializeField]               private Image          _speechBubble;
	[SerializeField]               private Image          _speechCureIcon;
	[SerializeField]               private Text           _speechCureLabel;
	[SerializeField]               private GameObject     _speechDemandObject;
	[SerializeField]               private Image          _speechDemandIcon;

	[Header("Hire/Fire")] 
	[SerializeField]               private UIButtonPresenter _hireButton;
	[SerializeField]			   private GameObject        _lockHireButton;
	[SerializeField]               private UIButtonPresenter _fireButton;
	[SerializeField]               private UILabelPresenter  _hirePriceLabel;
	[SerializeField]               private UILabelPresenter  _unlockRLevelLabel;
	
	[Header("Remove Button")]
	[SerializeField]			   private CharacterInfoRemovePanelPresenter _removePanelPresenter;
	
	[Header("Rename Data")]
	[SerializeField]               private InputField        _inputField;
	[SerializeField] 			   private UIButtonPresenter _renameButton;
	[SerializeField] 			   private UIButtonPresenter _fullscreenButton;
	[SerializeField] 			   private UIButtonPresenter _fullWindowButton;

	[Header("Recon")]
	[SerializeField] 			   private UIButtonPresenter _reconButton;
	[SerializeField] 			   private Sprite            _exploringIcon;
	[SerializeField] 			   private Sprite            _intimidateIcon;

	[Header("Info Window Data")]
	[SerializeField]			   private UIButtonPresenter _showInfoButton;
	[SerializeField] 			   private RectTransform     _infoWindowRectTransform;
	

	/// <summary>
	/// Exposed read-only through CurrentReconType, but nothing in this class sets it.
	/// </summary>
	private Property<ReconTypes> _currentReconType = new Property<ReconTypes>();

	private int			_hirePrice;
	private string      _userDefinedNameTemp;
	/// <summary>
	/// Indexed by char value and built in Start; RemoveSpecialCharacters keeps only the characters
	/// marked true.
	/// </summary>
	private bool[]		_lookup;
	/// <summary>
	/// Set while the input is active, from OnInputActive_ValueChanged. It decides whether ending an
	/// edit submits the name or just restores it.
	/// </summary>
	private bool        _isNeedToChangeName;
	private bool        _inited;
	/// <summary>
	/// When true, typed names are cut to _characterLimit. It is reset to true on Show, on a submit,
	/// and when the rename button is hidden.
	/// </summary>
	private bool        _isNeedToCutName = true;
	/// <summary>
	/// Raises ValueChanged, and OnInputActive_ValueChanged shows or hides the overlay buttons that
	/// cancel a rename.
	/// </summary>
	private Property<bool> _isInputActive = new Property<bool>(false);
	private bool        _isNeedApprooveSubmit;
	private uint        _submitNameChange;
	private string      _endString = string.Empty;
	/// <summary>
	/// _firedHuman keeps the character chosen when the fire button was pressed, so the confirmation
	/// acts on that character even if _human changes while the dialog is open.
	/// </summary>
	private IHuman _human, _firedHuman;

	public IReadOnlyProperty<ReconTypes> CurrentReconType
	{
		get { return _currentReconType; }
	}

	public override void Init()
	{
		// Guards against running twice, which would attach every button handler a second time.
		if (_inited)
		{
			return;
		}

		_inited = true;
		base.Init();

		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].Command().Clicked += OnItemClicked;
			_items[i].ItemChanged		+= HandleOnItemChanged;
		}
		
		_hireButton.Command().Clicked		   += HandleHireButtonOnClick;
		_fireButton.Command().Clicked		   += HandleFireButtonOnClick;
		_showInfoButton.Command().Clicked      += HandleShowInfoButtonClick;
		
		_removePanelPresenter.Init();

		// Removing the handler before adding it keeps exactly one subscription on the remove
		// panel.
		_removePanelPresenter.OnItemRemoveEvent 	-= HandleOnItemRemoveEvent;
		_removePanelPresenter.OnItemRemoveEvent 	+= HandleOnItemRemoveEvent;

	}

	public override void Show()
	{
		BaseWindowController collectionWindowController =
			MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow);
		
		// The window goes one sibling below an open collection window, or one above the HUD when
		// no collection window exists.
		int siblingIndex = collectionWindowController != null
			? collectionWindowController.CurrentSiblingIndex - 1
			: Game.Controller.HUDSiblinIndex + 1;
			
		SetPriority(siblingIndex);
		
		base.Show();

		// Show can run many times, so the recon handler is detached and attached again to keep a
		// single subscription.
		_reconButton.Command().Clicked  -= OnReconButton;
		_reconButton.Command().Clicked  += OnReconButton;

		_isNeedToCutName = true;
	}

	public override void Hide()
	{
		// The celebrity voice is stopped only while the window is still active, before base.Hide
		// changes its state.
		if (gameObject.activeSelf)
		{
			//StopSayingVoice
			StopCelebrityVoice();
		}
		
		base.Hide();
		
		// Slots are emptied so the next character never shows items left over from this one.
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].UpdateItem(null);
		}

		// The avatar handler is removed so a hidden window does not react to the old character's
		// avatar changes.
		if (_human != null)
		{
			_human.Select(false);
			HumanPresenter hPresenter = _human.GetPresenter();
			if (hPresenter != null)
			{
				hPresenter.FullSizeAvatarChanged -= UpdateAvatar;
			}

			_human = null;
		}
		
		DeselectAllItems();
		_removePanelPresenter.Hide();
	}

	
	public void UpdateHuman(IHuman human)
	{ 
		//unsubscribe
		if (_human != null)
		{
			// Detaching from the previous character first means only the shown character can
			// change the avatar.
			_human.GetPresenter().FullSizeAvatarChanged -= UpdateAvatar;
		}

		_human = human;

		// Each slot gets the new post before being cleared, so the slots behave according to this
		// character's role.
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].SetHumanPost(_human.Post.Value);
			_items[i].UpdateItem(null);
		}

		//subscribe
		HumanPresenter hPresenter = _human.GetPresenter();
		hPresenter.FullSizeAvatarChanged += UpdateAvatar;

		UpdateCharacterName();
		UpdateStatsProgressBars(human);
		UpdatePostView();
		
		HideFullScreenButton();
		HideFullWindowButton();

		IObservableReadonlyCollection<AppliedItem> humanItems = human.Items;

		for (int i = 0; i < humanItems.Count; i++)
		{
			AppliedItem item = humanItems[i];

			// Slot 0 holds clothes and slot 1 holds hand items, so _items needs at least two
			// entries. Items with any other assignment are not shown.
			switch (item.Type.Assignment.HumanAssignment)
			{
				case HumanAssignment.Clothes:
					_items[0].UpdateItem(item);
					break;
				case HumanAssignment.HandItems:
					_items[1].UpdateItem(item);
					break;
			}
		}

        IDemand demand = human.Demand;

        // The demand bubble appears only for customers who have a strain; in every other case the
        // bubble and its demand object are hidden.
        if (demand.Strain != null && human.Post.Value == HumanCharacteristic.Post.Customer)
        {
            _speechBubble.enabled = true;
            _speechDemandObject.SetActive(true);
            _speechDemandIcon.sprite = demand.Strain.GetStrainIcon();
        }
        else
        {
	        _speechDemandObject.SetActive(false);
            _speechBubble.enabled = false;
        }

        UpdateAvatar(hPresenter);
	}

	void StopCelebrityVoice()
	{
		if (_human != null && _human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
		{
			NotificationCenter.Instance.PostNotification("StopPlayHumanSelectSoundNotification");
		}
	}

	private void UpdateAvatar(HumanPresenter hPresenter)
	{
		// With no full-size sprite, the image is tinted black and keeps whatever sprite it already
		// had.
		if (hPresenter.FullSizeAvatarSprite != null)
		{
			_avatar.sprite = hPresenter.FullSizeAvatarSprite;
			_avatar.color = Color.white;
		}
		else
		{
			_avatar.color = Color.black;
		}
	}

	private void UpdatePostView()
	{
		_professionLabel.text = _human.GameRoleDescription;

		int maxTeamSize = Game.Controller.User.Employees.MaxTeamSize.Value;

		// Crew, staff and radio workers are employees: they get item slots and no hire button.
		// Every other post is treated as a hire candidate.
		if (_human.Post.Value == HumanCharacteristic.Post.Crew || _human.Post.Value == HumanCharacteristic.Post.Staff || _human.Post.Value == HumanCharacteristic.Post.RadioWorker)
		{
			ShowItemsButtons();
			HideHireButton();
			HideLockHireButton();
			_fireButton.gameObject.SetActive(!(_human.Post.Value == HumanCharacteristic.Post.RadioWorker));		// User can't fire radio worker 
		}
		else
		{
			// A team size of 0 shows the locked hire button instead of the hire button.
			if (maxTeamSize > 0)
			{
				ShowHireButton();	
			}
			else
			{
				ShowLockHireButton();
			}
			
			HideItemsButtons();

			_fireButton.gameObject.SetActive(false);
		}

		UpdateRenameButton(_human);
		UpdateReconButton(_human);
	}

	private void OnItemClicked(ViewPresenter button)
	{
		// Customers' slots do not respond to clicks, so none of the steps below run for them.
		if(_human.Post.Value == HumanCharacteristic.Post.Customer) return;
		MonoSingleton<WindowsPool>.Instance.HideWindowsWithTypes(new[] {WindowType.MoreInfoWindow});

		CharacterItemButtonPresenter clickedItem = button as CharacterItemButtonPresenter;

		// Every other slot is deselected first, so at most one slot is ever selected.
		DeselectAllItems(clickedItem);
		
		// Clicking an unselected slot that holds an item selects it and attaches the remove panel
		// to it. Clicking a selected slot or an empty one deselects it and hides the panel.
		if (!clickedItem.IsSelected && clickedItem.Item != null)
		{
			_removePanelPresenter.AttachToCharacterItemButtonPresenter(clickedItem);
			clickedItem.SetSelected(true);
		}
		else
		{
			clickedItem.SetSelected(false);
			_removePanelPresenter.Hide();
		}

		// The inventory window is asked to open with every slot as a possible item owner, and on
		// the tab that matches the clicked slot's assignment.
		Hashtable ht = new Hashtable();
		List<IItemOwner> itemOwnerList = new List<IItemOwner>();

		for (int i = 0; i < _items.Length; i++)
		{
			itemOwnerList.Add(_items[i]);
		}

		ht.Add("IItemOwnerKey", itemOwnerList);

		if (clickedItem.HumanAssignment == HumanAssignment.HandItems)
		{
			ht.Add("TabKey", ItemCategories.HandItem);
		}
		else if (clickedItem.HumanAssignment == HumanAssignment.Clothes)
		{
			ht.Add("TabKey", ItemCategories.Outfit);
		}
		
		Notification notification = new Notification(this, ht);
		NotificationCenter.Instance.PostNotification("InventoryWindowShouldBeOpenedNotification", notification);
	}

	private void UpdateStatsProgressBars(IHuman human)
	{
		if (human == null)
		{
			return;
		}

		// Stats are shown on a 0 to 1 scale by dividing by 10. For example, a current Strength of
		// 7 fills the buff bar to 0.7 and a base type Strength of 5 fills the main bar to 0.5.
		_strengthProgressBar.SetBuffProgess(human.Strength.Value / 10f);
		_speedProgressBar.SetBuffProgess(human.Speed.Value / 10f);
		_intelligenceProgressBar.SetBuffProgess(human.Intelligence.Value / 10f);
		_charismaProgressBar.SetBuffProgess(human.Charisma.Value / 10f);

		_strengthProgressBar.SetProgress(human.Type.Strength / 10f);
		_speedProgressBar.SetProgress(human.Type.Speed / 10f);
		_intelligenceProgressBar.SetProgress(human.Type.Intelligence / 10f);
		_charismaProgressBar.SetProgress(human.Type.Charisma / 10f);

		// Stats have just changed, so an open more-info window is rebuilt with the new values.
		UpdateMoreInfo();
	}

	private void HandleOnItemChanged(AppliedItem oldItem, AppliedItem newItem)
	{
		if (oldItem != null)
		{
			_human.RemoveItem(oldItem);

			// Only items that are not Usable go back to the user's inventory after being removed
			// from the character.
			if (!oldItem.Usable)
			{
				Game.Controller.User.Inventory.Add(oldItem.Type);	
			}
		}

		if (newItem != null)
		{
			_human.AddItem(newItem);
		}

		UpdateStatsProgressBars(_human);
		
		DeselectAllItems();
		_removePanelPresenter.Hide();
	}

	private void ShowHireButton()
	{
		// The price label reads from _human, so _human must be set before this is called.
		_hirePriceLabel.SetText("$" + Formating.MoneyToString(_human.HirePrice.Value));

		if (_lockHireButton.activeSelf)
		{
			_lockHireButton.SetActive(false);
		}
		
		_hireButton.gameObject.SetActive(true);
	}

	private void ShowLockHireButton()
	{
		if (_hireButton.gameObject.activeSelf)
		{
			_hireButton.gameObject.SetActive(false);
		}

		_lockHireButton.gameObject.SetActive(true);
	}

	private void HideHireButton()
	{
		_hireButton.gameObject.SetActive(false);
	}
	
	private void HideLockHireButton()
	{
		_lockHireButton.gameObject.SetActive(false);
	}

	private void ShowItemsButtons()
	{
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].Show();
		}
	}

	private void HideItemsButtons()
	{
		for (int i = 0; i < _items.Length; i++)
		{
			_items[i].Hide();
		}

		_removePanelPresenter.Hide();
	}

	private void DeselectAllItems(CharacterItemButtonPresenter except = null)
	{
		for (int i = 0; i < _items.Length; i++)
		{
			// When except is null every slot is deselected; otherwise every slot except the given
			// one is.
			if (except == null || except != _items[i])
			{
				_items[i].SetSelected(false);
			}
		}
	}

	private void HandleHireButtonOnClick(ViewPresenter button)
	{
		IEmployeesController empController = Game.Controller.User.Employees;

		// The checks run in order: is this person hireable at all, then is there team room and did
		// the wallet purchase succeed, then was it just money, and finally the team-limit alert.
		if (!empController.CanHireHuman(_human))
		{
			string title = "Alert";
			string text = "You can't hire this person.";

			AlertWindowController alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
			alert.ShowAlert(title, text, null);
		}
		else if (empController.CanHire && Game.Controller.User.Wallet.Buy(_human))
		{
            // The waypoint is cleared before hiring, and the view is refreshed only if the
            // employee list really contains the character afterwards.
            _human.GetPresenter().Waypoint.Set(null, true);

			empController.HireEmployee(_human.Id);

			// After a successful hire the post has changed, so the buttons and slots are rebuilt
			// for the new post.
			if (empController.ContainsEmployee(_human.Id))
			{
				UpdatePostView();

				for (int i = 0; i < _items.Length; i++)
				{
					_items[i].SetHumanPost(_human.Post.Value);
					_items[i].UpdateItem(null);
				}
			}
		}
		else if (empController.CanHire && !Game.Controller.User.Wallet.Buy(_human))
		{
			string title = "Alert";
			string text = "Not enough money!";

			AlertWindowController alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
			alert.ShowAlert(title, text, null);
		}
		else
		{
			EmployeesLimitAlertController alertController = new EmployeesLimitAlertController(MonoSingleton<WindowsPool>.Instance);
			alertController.ShowAlert();
		}
	}

	private void HandleFireButtonOnClick(ViewPresenter button)
	{
		// The target is saved now because the answer to the confirmation dialog comes back
		// asynchronously through OnFireConfirmed or OnFireCanceled.
		_firedHuman = _human;

		string title = "Alert";
		string text = "Are you sure you want to dismiss this employee?";

		AlertWindowController alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
		alert.ShowAlert(title, text, OnFireCanceled, OnFireConfirmed, BaseAlertController.AlertType.BtnNoYesRed);
	}

	void OnFireConfirmed()
	{
		if (_firedHuman == null)
		{
			return;
		}

		Game.Controller.User.Employees.FireEmployee(_firedHuman.Id);

		// The view is refreshed only if the window still shows the fired character; the window
		// closes either way.
		if (_human == _firedHuman)
		{
			UpdatePostView();

			for (int i = 0; i < _items.Length; i++)
			{
				_items[i].SetHumanPost(_firedHuman.Post.Value);
				_items[i].UpdateItem(null);
			}
		}
        
		_firedHuman = null;

		// Hide clears _human, so this call has to come after the refresh above.
		Hide();
	}

	void OnFireCanceled()
	{
		_firedHuman = null;
	}

	private void HandleOnItemRemoveEvent(IItemOwner itemOwner)
	{
		// Removing a Usable item first asks for confirmation and clears the slot only on yes. Any
		// other item, or an empty slot, is cleared at once.
		if (itemOwner.Item != null && itemOwner.Item.Usable)
		{
			string title = "Warning";
			string text = "Replacing this item will discard the original item. Do you want to replace it?";

			AlertWindowController alert = new AlertWindowController(MonoSingleton<WindowsPool>.Instance);
			alert.ShowAlert(title, text, null, delegate
			{
				DeselectAllItems();
				_removePanelPresenter.Hide();
				itemOwner.SetItem(null);
			}, BaseAlertController.AlertType.BtnNoYesRed);
		}
		else
		{
			DeselectAllItems();
			_removePanelPresenter.Hide();
			itemOwner.SetItem(null);
		}
	}

	public bool isHumansEquals(IHuman human)
	{
		// Compares through the argument's Equals, so human must not be null.
		return human.Equals(this._human);
	}

	private bool IsMoreInfoWindowActive()
	{
		BaseWindowController moreInfoWindowController = MonoSingleton<WindowsPool>.Instance
			.GetWindowControllerByType(WindowType.MoreInfoWindow);

		return moreInfoWindowController != null && moreInfoWindowController.IsActive();
	}

	private void UpdateMoreInfo()
	{
		// An open more-info window is closed and opened again so it shows current values; a closed
		// one stays closed.
		if (IsMoreInfoWindowActive())
		{
			MonoSingleton<WindowsPool>.Instance
				.HideWindowsWithTypes(new[] {WindowType.MoreInfoWindow});

			HandleShowInfoButtonClick(null);
		}
	}

	private void HandleShowInfoButtonClick(ViewPresenter button)
	{
		// Toggles: a second press closes the open more-info window instead of reopening it.
		if (IsMoreInfoWindowActive())
		{
			MonoSingleton<WindowsPool>.Instance
				.HideWindowsWithTypes(new[] {WindowType.MoreInfoWindow});
			
			return;
		}
        
        // The values are sent in the order strength, intelligence, speed, charisma, which differs
        // from the order of the progress bars.
        List<string> data = new List<string>();
        data.Add(_human.Strength.Value.ToString());
        data.Add(_human.Intelligence.Value.ToString());
        data.Add(_human.Speed.Value.ToString());
        data.Add(_human.Charisma.Value.ToString());

		MoreInfoWindowGroup.eType type = MoreInfoWindowGroup.eType.Character;
        
        Hashtable ht = new Hashtable();
        ht.Add("rect", _infoWindowRectTransform);
        ht.Add("type", type);
        ht.Add("values", data);
        
        Notification notification = new Notification(this, ht);
        NotificationCenter.Instance.PostNotification("MoreInfoOpenNotification", notification);
	}

	#region RENAME

	void ShowRenameButton()
	{
		_renameButton.gameObject.SetActive(true);
		// Handlers are removed before being added, so showing the button again never attaches them
		// twice.
		UnsubscribeEvents();
		SubscribeEvents();
		SetInputFieldActivity(true);
	}

	void HideRenameButton()
	{
		UnsubscribeEvents();
		
		_renameButton.gameObject.SetActive(false);
		SetInputFieldActivity(false);
		// Cutting is turned back on so the next rename starts with the length limit in place.
		_isNeedToCutName = true;
	}

	void SubscribeEvents()
	{
		_renameButton.Command().Clicked += OnRenameButtonClicked;
		_inputField.onValueChanged.AddListener(OnInputFiledValueChanged);
		_inputField.onEndEdit.AddListener(OnInputFieldEditEndedHandler);
		_isInputActive.ValueChanged += OnInputActive_ValueChanged;
    }

	void SetInputFieldActivity(bool isActive)
	{
        _inputField.enabled = isActive;
	}

	void OnRenameButtonClicked(ViewPresenter button)
	{
		_inputField.ActivateInputField();
		_inputField.MoveTextEnd(true);
		// Marks input as active, which through OnInputActive_ValueChanged shows the overlay
		// buttons and arms submission.
		_isInputActive.Set(true, false);
	}

	void OnInputFiledValueChanged(string newString)
	{
		_isInputActive.Set(true, true);
        _userDefinedNameTemp = RemoveSpecialCharacters(newString);
        // Truncation happens after filtering. For example, "Alexander_the_Great" (19 characters)
        // becomes "Alexander_th" (12).
        if(_isNeedToCutName && _userDefinedNameTemp.Length > _characterLimit && !Game.Controller.IsTutorialStarted)
        {
			_userDefinedNameTemp = _userDefinedNameTemp.Substring(0, _characterLimit);
        }

        // The field is written back only when filtering or truncation changed the text, which
        // avoids setting it on every keystroke.
        if (!newString.Equals(_userDefinedNameTemp))
        {
            _inputField.text = _userDefinedNameTemp;
        }
	}

	void OnInputFieldEditEndedHandler(string newString)
	{
		// When no rename is armed, ending the edit restores the current name and turns cutting
		// off.
		if (!_isNeedToChangeName)
		{
			_isNeedToCutName = false;   // dont cut name
			UpdateCharacterName();
			return;
        }

		_isNeedToCutName = true; // need cut name
		
		_endString = newString;
		_isNeedApprooveSubmit = true;
		// The submit is delayed by 0.5 through the scheduler. CancelInput can unschedule it using
		// the stored id before it runs.
		_submitNameChange = MonoSingleton<Director>.Instance.Scheduler.Schedule(DelayedSubmit, 0.5f);
	}
	
	
	void DelayedSubmit()
	{
		// The job unschedules itself so it runs only once.
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_submitNameChange);
		if (_isNeedApprooveSubmit)
		{
			
			// Whitespace is normalized first, and an empty result leaves the character's name
			// unchanged; the label is refreshed either way.
			_userDefinedNameTemp = CheckCharacterName(_endString);
			if (ValidateCharacterName(_userDefinedNameTemp))
			{
				_human.SetUserDefinedName(_userDefinedNameTemp);
			}
            
			UpdateCharacterName();

			_isInputActive.Set(false, false);
			_isNeedApprooveSubmit = false;
		}
	}

	void UnsubscribeEvents()
	{
		_inputField.onValueChanged.RemoveListener(OnInputFiledValueChanged);
		_inputField.onEndEdit.RemoveListener(OnInputFieldEditEndedHandler);
		_renameButton.Command().Clicked -= OnRenameButtonClicked;
		_isInputActive.ValueChanged -= OnInputActive_ValueChanged;
    }

	void OnInputActive_ValueChanged(bool isActive)
	{
		// While input is active, the overlay buttons are shown and subscribed (detached first to
		// avoid doubles) and a rename is armed; when inactive, all of this is undone.
		if (isActive)
		{
			ShowFullScreenButton();
			ShowFullWindowButton();
			UnsubscribeFullButton();
			SubscribeFullButton();
			_isNeedToChangeName = true;
		}
		else
		{
			_isNeedToChangeName = false;
			UnsubscribeFullButton();
			HideFullScreenButton();
			HideFullWindowButton();
		}
	}


	void UpdateRenameButton(IHuman human)
	{
		// Renaming is allowed only for crew and staff who are not celebrities. The cached temp
		// name is cleared or seeded to match.
		if (human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity ||
		    (human.Post.Value != HumanCharacteristic.Post.Crew && human.Post.Value != HumanCharacteristic.Post.Staff))
		{
			HideRenameButton();
			_userDefinedNameTemp = string.Empty;
		}
		else
		{
			ShowRenameButton();
			_userDefinedNameTemp = human.DisplayName;
		}
	}

	bool ValidateCharacterName(string name)
	{
		return !string.IsNullOrEmpty(name);
	}

    string CheckCharacterName(string name)
	{   
        // Spaces are turned into backslashes only so the string can be split on one char. For
        // example, "Bob  Lee" becomes "Bob Lee", then the pieces ["Bob", "Lee"], then "Bob Lee".
        char splitter = '\\';
        string s = name.Replace("  ", " ");
        s = s.Replace(' ', splitter);
		// Empty pieces are skipped. A space is added after each kept piece that is not the last
		// array element.
		string[] splitNameArray = s.Split(splitter);
        string editableName = string.Empty;
        for (int i = 0; i < splitNameArray.Length; i++)
        {
			if (!string.IsNullOrEmpty(splitNameArray[i]))
			{
				editableName += splitNameArray[i];
                if (i < splitNameArray.Length - 1)
                    editableName += " ";
			}
        }

        return editableName;
  }

	void OnFullScreenButtonClicked(ViewPresenter button)
	{
		CancelInput();
		// The full-screen overlay cancels the rename and also closes the current window; the
		// full-window overlay only cancels.
		MonoSingleton<WindowsPool>.Instance.HideCurrentWindow();
	}

	void OnFullWindowButtonClicked(ViewPresenter button)
	{
		CancelInput();
	}

	void ShowFullScreenButton()
	{
		_fullscreenButton.gameObject.SetActive(true);
	}

	void HideFullScreenButton()
	{
		_fullscreenButton.gameObject.SetActive(false);
	}

	void ShowFullWindowButton()
	{
		_fullWindowButton.gameObject.SetActive(true);
	}

	void HideFullWindowButton()
	{
		_fullWindowButton.gameObject.SetActive(false);
	}

	void CancelInput()
	{
		// The pending submit is dropped and every rename flag is cleared before the shown name is
		// restored from the character.
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule(_submitNameChange);
		_isNeedToChangeName = false;
		_isNeedApprooveSubmit = false;
		_isInputActive.Set(false, false);
		_inputField.DeactivateInputField();
		_isNeedToCutName = false;
		UpdateCharacterName();
	}


	void SubscribeFullButton()
	{
		_fullscreenButton.Command().Clicked			+= OnFullScreenButtonClicked;
		_fullWindowButton.Command().Clicked			+= OnFullWindowButtonClicked;
	}

	void UnsubscribeFullButton()
	{
		_fullscreenButton.Command().Clicked			-= OnFullScreenButtonClicked;
		_fullWindowButton.Command().Clicked			-= OnFullWindowButtonClicked;
	}

	void Update()
	{
		// Polled every frame, because the input field reports cancellation only through
		// wasCanceled.
		if (_isInputActive.Value && _inputField.wasCanceled)
		{
			CancelInput();
		}
	}

	void UpdateCharacterName()
    {
        _inputField.text = _human.DisplayName;
        _nameLabel.text = _human.DisplayName;
    }
    
    void InitLookup()
    {
	    // One entry for every possible char value, so indexing with any char stays inside the
	    // array.
	    _lookup = new bool[65536];
	    
	    for (char c = '0'; c <= '9'; c++)
	    { 
		    _lookup[c] = true;
	    }

	    for (char c = 'A'; c <= 'Z'; c++)
	    { 
		    _lookup[c] = true;
	    }

	    for (char c = 'a'; c <= 'z'; c++)
	    { 
		    _lookup[c] = true;
	    }
        _lookup['.'] = true;
        _lookup['_'] = true;
        _lookup[' '] = true;
    }
	
	public string RemoveSpecialCharacters(string str) {
		// The buffer is as long as the input, and only the first index chars are returned. For
		// example, "Jo-hn!" becomes "John".
		char[] buffer = new char[str.Length];
		int index = 0;
		char c;
		foreach (var item in str)
		{
			c = (char) item;
			if (_lookup[c])
			{
				buffer[index] = c;
				index++;
			}
		}
		
		return new string(buffer, 0, index);
	}
	
	void Start()
	{
		// The lookup is built in Start, so RemoveSpecialCharacters needs Start to have run before
		// it is called.
		InitLookup();
	}

	#endregion

	#region RECON
	void UpdateReconButton(IHuman human)
	{
		// Recon is offered only to crew and staff.
		SetReconButtonVisibility(human.Post.Value == HumanCharacteristic.Post.Crew || human.Post.Value == HumanCharacteristic.Post.Staff);
	}

	void SetReconButtonVisibility(bool visible)
	{
		if (visible)
		{
			_reconButton.Show();
		}
		else
		{
			_reconButton.Hide();
		}
	}

	void OnReconButton(ViewPresenter presenter)
	{
		IHuman human = _human;
		ShowReconSelectionWindow(human);
	}

	void ShowReconSelectionWindow(IHuman human)
	{
		BaseWindowController collectionWindowController =
			MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow);

		ReconSelectionWindowController reconWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ReconSelectionWindow) as ReconSelectionWindowController;

		// A new recon controller is created and initialized only when the pool has none.
		if (reconWindow == null)
		{
			reconWindow = new ReconSelectionWindowController(WindowsPriority.MiddlePriority);
			reconWindow.Init();
		}

		// The recon window goes one sibling above the collection window if it is open, otherwise
		// above the character info window, otherwise at the fixed index 17.
		if (collectionWindowController != null)
		{
			reconWindow.SetPriority(collectionWindowController.CurrentSiblingIndex + 1);
		}
		else
		{
			BaseWindowController characterInfoWindowController =
				MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CharacterInfoWindow);

			if (characterInfoWindowController != null)
			{
				reconWindow.SetPriority(characterInfoWindowController.CurrentSiblingIndex + 1);
			}
			else
			{
				reconWindow.SetPriority(17);
			}
		}

		reconWindow.InitHuman(human);
		MonoSingleton<WindowsPool>.Instance.ShowWindow(reconWindow);
	}
	
	#endregion
}
