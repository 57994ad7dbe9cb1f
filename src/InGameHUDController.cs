/*
 * Keeps the in-game HUD in step with the game model and turns HUD button presses into events or
 * windows. Init binds labels to the team size, wallet, level and quest values, hooks every recon
 * crew behaviour, and wires the buttons; Destroy detaches the model bindings, the camera callback
 * and the recon handlers. Recon humans are sorted into three lists: in trouble, heading to jail or
 * hospital, and returned but not yet collected. State-change callbacks move humans between these
 * lists, and UpdateReconAlertButtonView then derives the alert icons from the list counts. A click
 * on the recon alert button opens a window for the first human of the most urgent list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic.Extensions;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Relies on RootPanelController for SetState(int), _maxState and _defaultStateVisiblePanels, which
/// are used below but not declared here.
/// </summary>
public class InGameHUDController : RootPanelController
{
	public delegate void BackButtonClick();

	/// <summary>
	/// The values are the int states that GetVisiblePanelsByState switches on: 0 selects the
	/// default panels and 1 selects the building-inside panels.
	/// </summary>
	public enum HUDViewState
	{
		OutsideView = 0,
		InsideView = 1
	}

	[SerializeField]
	private ExpandableMenuPresenter _expandableMenuPresenter;

	[SerializeField]
	private UIButtonPresenter _backButton;

	[SerializeField]
	private UIButtonPresenter _buildingInfoButton;

	[SerializeField]
	private UIButtonPresenter _collectionButton;

	[SerializeField]
	private UIButtonPresenter _questsButton;

	[SerializeField]
	private UIButtonPresenter _reconAlertButton;

	[SerializeField]
	private UILabelPresenter _questsCountLabel;

	[SerializeField]
	private GameObject _questsBadgeObject;

	[SerializeField]
	private Text _currencyLabel;

	[SerializeField]
	private CurrencyPanelPresenter _currencyPanelPresenter;

	[SerializeField]
	private UIButtonPresenter _infoButton;

	[SerializeField]
	private ProgressPanelController _progressPanelController;

	[SerializeField]
	private UIButtonPresenter _staffButton;

	[SerializeField]
	private UIButtonPresenter _linkButton;

	[SerializeField]
	private Text _staffLabel;

	[SerializeField]
	private Text _reconAlertText;

	[SerializeField]
	private Image _reconAlertCheckMark;

	[SerializeField]
	private GameObject _alertBadge;

	[SerializeField]
	private Image _alertImg;

	[SerializeField]
	private TutorialPanelController _tutorialPanelController;

	[Header("NewsButton")]
	[SerializeField]
	private UIButtonPresenter _newsButton;

	[SerializeField]
	private UILabelPresenter _newsCountLabel;

	[SerializeField]
	private GameObject _newsBadgeObject;

	[SerializeField]
	private Image _newsImage;

	[SerializeField]
	private Color _newsButtonDefaultColor;

	[SerializeField]
	private Color _newsButtonHighlightColor;

	/// <summary>
	/// The last TeamSize value, cached so that either the team size callback or the max size
	/// callback can rebuild the "count/max" label on its own.
	/// </summary>
	private int _staffCount;

	private int _maxTimeSizeCount;

	/// <summary>
	/// The human chosen by the last recon alert click; it is passed to FindHumanHint to point the
	/// camera or hint at that human.
	/// </summary>
	private IHuman _reconAlertedActiveHuman;

	/// <summary>
	/// Set when a recon returns for the first time ever. While it is true,
	/// UpdateReconAlertButtonView leaves the icons as ShowReturnedAlert set them, and the next
	/// click goes straight to the first finished human. It is cleared once the finished list is
	/// empty.
	/// </summary>
	private bool _isCollectTutorialStarted;

	/// <summary>
	/// Recons currently in the Meeting state. Index 0 of each of these lists is the human a click
	/// opens first.
	/// </summary>
	private List<IHuman> _reconAlertedInTroubleHumans = new List<IHuman>();

	/// <summary>
	/// Recons in PreJail or PreHospital with no ending state yet, and removed reconers whose post
	/// became Patient or Prisoner.
	/// </summary>
	private List<IHuman> _reconAlertedInJailHospitalHumans = new List<IHuman>();

	/// <summary>
	/// Recons that reached Returned and are waiting for their post to turn back to Crew, which
	/// marks their items as collected.
	/// </summary>
	private List<IHuman> _reconAlertedFinishedHumans = new List<IHuman>();

	public TutorialPanelController TutorialPanelController => _tutorialPanelController;

	public event BackButtonClick OnBackButtonClick;

	public event Action OnBuildingInfoButtonClick;

	public event Action OnCollectionButtonClick;

	public event Action OnInfoButtonClick;

	public event Action OnStaffButtonClick;

	public event Action OnNewsButtonClick;

	public event Action OnLinkButtonClicked;

	public event Action OnReconAlertButtonClicked;

	/// <summary>
	/// The panels shown in state 1 (InsideView).
	/// </summary>
	[SerializeField]
	protected List<ViewPresenter> _buildingInsideStateVisiblePanels = new List<ViewPresenter>();

	/// <summary>
	/// Must run before the HUD is used. Subscriptions made here are what later drive every label
	/// and alert update.
	/// </summary>
	public void Init()
	{
		if (_currencyPanelPresenter != null)
		{
			_currencyPanelPresenter.Init();
		}
		Game.Controller.User.Employees.TeamSize.Bind(OnStaffCountUpdated);
		Game.Controller.User.Employees.MaxTeamSize.Bind(OnMaxTeamSizeUpdated);
		Game.Controller.User.Wallet.Currency.Bind(OnSoftCurrencyUpdated);
		Game.Controller.Banners.NewsCount.Bind(OnNewsCountUpdated);
		Game.Controller.User.Experience.CurrentLevel.Bind(OnUserLevelUpdated);
		Game.Controller.User.Quests.SucceedQuestsCount.Bind(OnQuestsCountChanged);
		Game.Controller.Camera.OnShowInsideTweenCallback += Camera_OnShowInsideTweenCallback;
		// A hard cast, so Init requires the concrete EmployeesController and throws if Employees
		// is some other implementation.
		EmployeesController employeesController = (EmployeesController)Game.Controller.User.Employees;
		employeesController.Reconers.CollectionChanged += Reconers_CollectionChanged;
		for (int i = 0; i < employeesController.Reconers.Count; i++)
		{
			if (employeesController.Reconers[i].Behaviour is GameRolesBehaviourSystem.CrewReconBehaviour crewReconBehaviour)
			{
				crewReconBehaviour.TheState.SChanged += OnReconStateChange;
				crewReconBehaviour.EndReconState.SChanged += OnEndReconStateChanged;
				// Places each recon that is already on a mission into the right alert list now,
				// instead of waiting for its next state change.
				OnReconStateChange(crewReconBehaviour);
			}
		}
		_backButton.Command().Clicked += BackButton_Click;
		_buildingInfoButton.Command().Clicked += BuildingInfoButton_Click;
		_collectionButton.Command().Clicked += CollectionButton_Click;
		_questsButton.Command().Clicked += QuestsButton_Click;
		_infoButton.Command().Clicked += InfoButton_Click;
		_staffButton.Command().Clicked += StaffButton_Click;
		_newsButton.Command().Clicked += NewsButton_Click;
		_linkButton.Command().Clicked += LinkButton_Click;
		_reconAlertButton.Command().Clicked += ReconAlertButton_Click;
		// The link button starts hidden. Only Camera_OnShowInsideTweenCallback shows it again.
		_linkButton.Hide();
		_newsBadgeObject.SetActive(value: false);
		SetButtonsEnabled(enabled: true);
		_progressPanelController.Init();
		// Sets the button's interactivity and its icons from the lists filled by the loop above.
		UpdateReconAlertButtonView();
		_expandableMenuPresenter.Show();
		// Pushes the combined recon and quest alert count to the expandable menu.
		UpdateAlertsTotalCount();
	}

	/// <summary>
	/// Reverses Init's model, camera and recon subscriptions, and tears down the progress panel.
	/// </summary>
	public void Destroy()
	{
		Game.Controller.User.Employees.TeamSize.Detach(OnStaffCountUpdated);
		Game.Controller.User.Employees.MaxTeamSize.Detach(OnMaxTeamSizeUpdated);
		Game.Controller.User.Wallet.Currency.Detach(OnSoftCurrencyUpdated);
		Game.Controller.Banners.NewsCount.Detach(OnNewsCountUpdated);
		Game.Controller.User.Experience.CurrentLevel.Detach(OnUserLevelUpdated);
		Game.Controller.User.Quests.SucceedQuestsCount.Detach(OnQuestsCountChanged);
		Game.Controller.Camera.OnShowInsideTweenCallback -= Camera_OnShowInsideTweenCallback;
		EmployeesController employeesController = (EmployeesController)Game.Controller.User.Employees;
		employeesController.Reconers.CollectionChanged -= Reconers_CollectionChanged;
		// Walks the current reconers only. Humans that already left the collection were not
		// reached here.
		for (int i = 0; i < employeesController.Reconers.Count; i++)
		{
			if (employeesController.Reconers[i].Behaviour is GameRolesBehaviourSystem.CrewReconBehaviour crewReconBehaviour)
			{
				crewReconBehaviour.TheState.SChanged -= OnReconStateChange;
				crewReconBehaviour.EndReconState.SChanged -= OnEndReconStateChanged;
			}
		}
		if (_progressPanelController != null)
		{
			_progressPanelController.Destroy();
		}
		if (_backButton != null)
		{
			_backButton.Command().Clicked -= BackButton_Click;
		}
	}

	/// <summary>
	/// Passes the enum as an int to the base SetState overload, which looks up panels through
	/// GetVisiblePanelsByState.
	/// </summary>
	public void SetState(HUDViewState state)
	{
		SetState((int)state);
	}

	public void SetMenuButtonsActivity(bool state)
	{
		if (state)
		{
			_expandableMenuPresenter.ExpandMenu(animated: true);
		}
		else
		{
			_expandableMenuPresenter.CollapseMenu(animated: true);
		}
	}

	/// <summary>
	/// Toggles the enabled flag of the presenter components. The implicit Unity bool check skips
	/// references that are unassigned or destroyed.
	/// </summary>
	public void SetButtonsEnabled(bool enabled)
	{
		if (_backButton)
		{
			_backButton.enabled = enabled;
		}
		if (_buildingInfoButton)
		{
			_buildingInfoButton.enabled = enabled;
		}
		if (_collectionButton)
		{
			_collectionButton.enabled = enabled;
		}
		if (_infoButton)
		{
			_infoButton.enabled = enabled;
		}
		if (_staffButton)
		{
			_staffButton.enabled = enabled;
		}
		if (_newsButton)
		{
			_newsButton.enabled = enabled;
		}
		if (_linkButton)
		{
			_linkButton.enabled = enabled;
		}
		if ((bool)_reconAlertButton)
		{
			_reconAlertButton.enabled = enabled;
		}
	}

	public void SetNewsButtonHighlighted(bool isHighlighted)
	{
		_newsImage.color = (isHighlighted ? _newsButtonHighlightColor : _newsButtonDefaultColor);
	}

	/// <summary>
	/// Returns null for a state outside 0.._maxState and for any in-range state other than 0 or 1.
	/// For example, with _maxState 1, state 1 gives the inside panels and state 2 gives null.
	/// </summary>
	protected override List<ViewPresenter> GetVisiblePanelsByState(int state)
	{
		if (state >= 0 && state <= _maxState)
		{
			switch (state)
			{
			case 0:
				return _defaultStateVisiblePanels;
			case 1:
				return _buildingInsideStateVisiblePanels;
			}
		}
		return null;
	}

	/// <summary>
	/// Reached through Sender_Controller_Post_SChanged when a returned recon's post turns back to
	/// Crew.
	/// </summary>
	private void OnItemsCollected(IHuman human)
	{
		_reconAlertedFinishedHumans.Remove(human);
		UpdateReconAlertButtonView();
	}

	/// <summary>
	/// Clears the selection and raises OnReconAlertButtonClicked before choosing a target. The
	/// lists themselves are not changed by a click.
	/// </summary>
	private void ReconAlertButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		if (this.OnReconAlertButtonClicked != null)
		{
			this.OnReconAlertButtonClicked();
		}
		// Tutorial path: opens the first finished human after 0.5 s. It relies on the finished
		// list being non-empty while the flag is set.
		if (_isCollectTutorialStarted)
		{
			_isCollectTutorialStarted = false;
			_reconAlertedActiveHuman = _reconAlertedFinishedHumans[0];
			base.StartCoroutine(ShowReconWindowWithDelay(_reconAlertedFinishedHumans[0], 0.5f));
			Game.Controller.FindHumanHint(_reconAlertedActiveHuman, true, true, true);
			UpdateReconAlertButtonView();
		}
		else
		{
			// Priority runs in trouble (2 s delay), then jail or hospital (default 1 s), then
			// finished (1 s), then the first reconer with no delay.
			bool hasInTroubleHumans = _reconAlertedInTroubleHumans.Count > 0;
			bool hasJailHospitalHumans = _reconAlertedInJailHospitalHumans.Count > 0;
			bool hasFinishedHumans = _reconAlertedFinishedHumans.Count > 0;
			bool showHint = true;
			if (hasInTroubleHumans)
			{
				_reconAlertedActiveHuman = _reconAlertedInTroubleHumans[0];
				base.StartCoroutine(ShowReconWindowWithDelay(_reconAlertedInTroubleHumans[0], 2f));
			}
			else if (hasJailHospitalHumans)
			{
				_reconAlertedActiveHuman = _reconAlertedInJailHospitalHumans[0];
				base.StartCoroutine(ShowReconWindowWithDelay(_reconAlertedActiveHuman));
			}
			else if (hasFinishedHumans)
			{
				_reconAlertedActiveHuman = _reconAlertedFinishedHumans[0];
				base.StartCoroutine(ShowReconWindowWithDelay(_reconAlertedFinishedHumans[0]));
			}
			else if (Game.Controller.User.Employees is EmployeesController employeesController && employeesController.Reconers[0] is IHuman human)
			{
				// The fallback does not update _reconAlertedActiveHuman, so no hint is requested
				// for it.
				showHint = false;
				base.StartCoroutine(ShowReconWindowWithDelay(human, 0f));
			}
			if (showHint)
			{
				Game.Controller.FindHumanHint(_reconAlertedActiveHuman, true, true, true);
			}
			UpdateReconAlertButtonView();
		}
	}

	/// <summary>
	/// After the delay, a human whose post is neither Staff nor Crew (for example still on recon,
	/// or a patient or prisoner) gets the recon window; everyone else gets the character info
	/// window.
	/// </summary>
	private IEnumerator ShowReconWindowWithDelay(IHuman human, float delay = 1f)
	{
		yield return new WaitForSeconds(delay);
		if (human.Post.Value != HumanCharacteristic.Post.Staff && human.Post.Value != HumanCharacteristic.Post.Crew)
		{
			// Reuses the pooled recon window controller if there is one. Otherwise it creates one
			// and initialises it.
			ReconWindowController reconWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ReconWindow) as ReconWindowController;
			if (reconWindowController == null)
			{
				reconWindowController = new ReconWindowController(WindowsPriority.MiddlePriority);
				reconWindowController.Init();
			}
			reconWindowController.SelectHuman(HumanPoolExtensions.GetPresenter(human));
			reconWindowController.InitHuman(HumanPoolExtensions.GetPresenter(human));
			MonoSingleton<WindowsPool>.Instance.ShowWindow(reconWindowController);
			// Leaves only the newly shown window and any debug info window visible.
			MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
		}
		else
		{
			ShowCharacterInfoWindow(human);
		}
	}

	/// <summary>
	/// Uses the same reuse-or-create pattern as the recon window, then hides every window except
	/// this one and the debug info window.
	/// </summary>
	private void ShowCharacterInfoWindow(IHuman human)
	{
		CharacterInfoWindowController characterInfoWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CharacterInfoWindow) as CharacterInfoWindowController;
		if (characterInfoWindowController == null)
		{
			characterInfoWindowController = new CharacterInfoWindowController(WindowsPriority.MiddlePriority);
			characterInfoWindowController.Init();
		}
		characterInfoWindowController.SelectHuman(HumanPoolExtensions.GetPresenter(human));
		MonoSingleton<WindowsPool>.Instance.ShowWindow(characterInfoWindowController);
		MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
	}

	private IEnumerator ShowJailHospitalWindowWithDelay(JailHospitalInfoWindowController jailHospitalInfoWindowController, IBuildingBehaviourController refBuilding, float delay = 1f)
	{
		yield return new WaitForSeconds(delay);
		if (jailHospitalInfoWindowController == null)
		{
			jailHospitalInfoWindowController = new JailHospitalInfoWindowController(WindowsPriority.MiddlePriority);
		}
		if (refBuilding != null)
		{
			jailHospitalInfoWindowController.SetBuildingBehaviour(refBuilding);
		}
		jailHospitalInfoWindowController.Init();
		if (MonoSingleton<WindowsPool>.Instance.ActiveWindows.Contains(jailHospitalInfoWindowController))
		{
			MonoSingleton<WindowsPool>.Instance.HideWindow(jailHospitalInfoWindowController);
		}
		MonoSingleton<WindowsPool>.Instance.ShowWindow(jailHospitalInfoWindowController);
		MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes(WindowType.DebugInfoWindow);
	}

	private void CollectionButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		if (this.OnCollectionButtonClick != null)
		{
			this.OnCollectionButtonClick();
		}
	}

	private void NewsButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		if (this.OnNewsButtonClick != null)
		{
			this.OnNewsButtonClick();
		}
	}

	private void QuestsButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		// The quests button posts a named notification instead of raising an event of this class.
		NotificationScripts.NotificationCenter.Instance.PostNotification("HandleOpenQuestsWindow");
	}

	/// <summary>
	/// The link button only appears in the inside view of a manufacture building, so leaving that
	/// view hides it.
	/// </summary>
	private void BackButton_Click(ViewPresenter button)
	{
		if (this.OnBackButtonClick != null)
		{
			this.OnBackButtonClick();
		}
		_linkButton.Hide();
	}

	private void BuildingInfoButton_Click(ViewPresenter button)
	{
		if (this.OnBuildingInfoButtonClick != null)
		{
			this.OnBuildingInfoButtonClick();
		}
	}

	private void InfoButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		if (this.OnInfoButtonClick != null)
		{
			this.OnInfoButtonClick();
		}
	}

	/// <summary>
	/// Formats the raw float balance with Formating.MoneyToString before display.
	/// </summary>
	private void OnSoftCurrencyUpdated(float newCurrencyValue)
	{
		_currencyLabel.text = Formating.MoneyToString(newCurrencyValue);
	}

	private void StaffButton_Click(ViewPresenter button)
	{
		Game.Controller.Select(null);
		if (this.OnStaffButtonClick != null)
		{
			this.OnStaffButtonClick();
		}
	}

	private void LinkButton_Click(ViewPresenter button)
	{
		if (this.OnLinkButtonClicked != null)
		{
			this.OnLinkButtonClicked();
		}
	}

	private void OnNewsCountUpdated(int count)
	{
	}

	private void OnStaffCountUpdated(int staffCountValue)
	{
		_staffCount = staffCountValue;
		UpdateStaffCountLabelText();
	}

	private void OnMaxTeamSizeUpdated(int maxTimeSizeValue)
	{
		_maxTimeSizeCount = maxTimeSizeValue;
		UpdateStaffCountLabelText();
	}

	/// <summary>
	/// A level change rebuilds the staff label from the cached counts only.
	/// </summary>
	private void OnUserLevelUpdated(int level)
	{
		UpdateStaffCountLabelText();
	}

	/// <summary>
	/// The badge and its number appear only for a positive count. At zero the label keeps its old
	/// text, but the badge is hidden. Quest counts also feed the menu's total alert count.
	/// </summary>
	private void OnQuestsCountChanged(int count)
	{
		_questsBadgeObject.SetActive(count > 0);
		if (count > 0)
		{
			_questsCountLabel.SetText(count.ToString(), false);
		}
		UpdateAlertsTotalCount();
	}

	/// <summary>
	/// For example, a team size of 3 and a max of 5 gives "3/5".
	/// </summary>
	private void UpdateStaffCountLabelText()
	{
		_staffLabel.text = _staffCount + "/" + _maxTimeSizeCount;
	}

	/// <summary>
	/// Runs when the camera tweens into a building. The radio station hides the building info
	/// button. The link button appears only for a manufacture building while at least one bought
	/// warehouse exists.
	/// </summary>
	private void Camera_OnShowInsideTweenCallback(BuildingPresenter obj)
	{
		IReadonlyList<IBuildingController> buildings = Game.Controller.City.Buildings;
		bool isWarehouseOpen = buildings.Any((IBuildingController house) => house.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse && house.IsBought.Value);
		_buildingInfoButton.gameObject.SetActive(obj.Controller.Type.Type != GameConstants.BuildingConstants.BuildingType.RadioStation);
		if (obj.Controller.Type.Type == GameConstants.BuildingConstants.BuildingType.Manufacture && isWarehouseOpen)
		{
			_linkButton.Show();
		}
		else
		{
			_linkButton.Hide();
		}
	}

	/// <summary>
	/// The button is interactive only if at least one reconer exists. While the collect tutorial is
	/// running, the icons and the total count are left as they are.
	/// </summary>
	private void UpdateReconAlertButtonView()
	{
		if (_reconAlertedFinishedHumans.Count == 0)
		{
			_isCollectTutorialStarted = false;
		}
		_reconAlertButton.IsInteractive.Set(value: false);
		EmployeesController employeesController = Game.Controller.User.Employees as EmployeesController;
		if (employeesController != null && employeesController.Reconers.Count > 0)
		{
			_reconAlertButton.IsInteractive.Set(value: true);
		}
		if (!_isCollectTutorialStarted)
		{
			if (_reconAlertedInTroubleHumans.Count == 0)
			{
				// With no recon in a meeting, the model flag for meeting cops or gangs is cleared.
				// OnReconStateChange sets it again on the next Meeting.
				Game.Controller.Recon.IsMeetCopsGangs.Set(value: false);
			}
			if (_reconAlertedInTroubleHumans.Count == 0 && _reconAlertedFinishedHumans.Count == 0 && _reconAlertedInJailHospitalHumans.Count == 0)
			{
				_alertBadge.gameObject.SetActive(value: false);
				_reconAlertCheckMark.gameObject.SetActive(value: false);
				_alertImg.gameObject.SetActive(value: false);
				UpdateAlertsTotalCount();
			}
			else
			{
				// The badge shows only when one single list holds more than one human. For
				// example, counts 2,0,0 show the badge reading "2", while counts 1,1,0 give a
				// total of 2 but no badge.
				_alertBadge.gameObject.SetActive(_reconAlertedInTroubleHumans.Count > 1 || _reconAlertedFinishedHumans.Count > 1 || _reconAlertedInJailHospitalHumans.Count > 1);
				int alertsCount = _reconAlertedInTroubleHumans.Count + _reconAlertedInJailHospitalHumans.Count + _reconAlertedFinishedHumans.Count;
				if (alertsCount > 0)
				{
					_reconAlertText.text = alertsCount.ToString();
				}
				// The check mark shows when only finished humans remain. The alert image shows
				// when anyone is in trouble or heading to jail or hospital.
				_reconAlertCheckMark.gameObject.SetActive(_reconAlertedInTroubleHumans.Count == 0 && _reconAlertedInJailHospitalHumans.Count == 0 && _reconAlertedFinishedHumans.Count > 0);
				_alertImg.gameObject.SetActive(_reconAlertedInTroubleHumans.Count > 0 || _reconAlertedInJailHospitalHumans.Count > 0);
				// Called after _alertImg is set, because UpdateAlertsTotalCount reads whether that
				// image is active.
				UpdateAlertsTotalCount();
			}
		}
	}

	/// <summary>
	/// The first-return tutorial look: check mark only. The tutorial flag keeps
	/// UpdateReconAlertButtonView from overwriting it.
	/// </summary>
	private void ShowReturnedAlert()
	{
		_reconAlertCheckMark.gameObject.SetActive(value: true);
		_alertImg.gameObject.SetActive(value: false);
		_alertBadge.SetActive(value: false);
	}

	/// <summary>
	/// On removal, each departing reconer is sorted by its new post. Crew drops out of the finished
	/// list with a delayed refresh. Patient or Prisoner moves from the trouble list to the
	/// jail/hospital list without duplicates. A Recon still in PreJail or PreHospital leaves the
	/// jail/hospital list.
	/// </summary>
	private void Reconers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
		{
			foreach (object oldItem in e.OldItems)
			{
				IHuman human = (IHuman)oldItem;
				if (human.Post.Value == HumanCharacteristic.Post.Crew)
				{
					_reconAlertedFinishedHumans.Remove(human);
					DelayedUpdateReconAlertButton();
				}
				else if (human.Post.Value == HumanCharacteristic.Post.Patient || human.Post.Value == HumanCharacteristic.Post.Prisoner)
				{
					if (_reconAlertedInTroubleHumans.Contains(human))
					{
						_reconAlertedInTroubleHumans.Remove(human);
					}
					if (!_reconAlertedInJailHospitalHumans.Contains(human))
					{
						_reconAlertedInJailHospitalHumans.Add(human);
					}
				}
				else if (human.Post.Value == HumanCharacteristic.Post.Recon && human.Behaviour is GameRolesBehaviourSystem.CrewReconBehaviour crewReconBehaviour && (crewReconBehaviour.TheState.Value == GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.PreJail || crewReconBehaviour.TheState.Value == GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.PreHospital))
				{
					_reconAlertedInJailHospitalHumans.Remove(human);
				}
				UpdateReconAlertButtonView();
			}
		}
		if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
		{
			// New or replacing items get the same state handlers that Init attaches.
			foreach (object newItem in e.NewItems)
			{
				IHuman obj = (IHuman)newItem;
				// A hard cast, so a behaviour of another type throws. A null behaviour returns at
				// once, which skips any remaining items and the final refresh.
				GameRolesBehaviourSystem.CrewReconBehaviour crewReconBehaviour = (GameRolesBehaviourSystem.CrewReconBehaviour)obj.Behaviour;
				if (crewReconBehaviour == null)
				{
					return;
				}
				crewReconBehaviour.TheState.SChanged += OnReconStateChange;
				crewReconBehaviour.EndReconState.SChanged += OnEndReconStateChanged;
			}
		}
		UpdateReconAlertButtonView();
	}

	/// <summary>
	/// Defers the refresh by 0.33 s through the Director's scheduler.
	/// </summary>
	private void DelayedUpdateReconAlertButton()
	{
		MonoSingleton<Director>.Instance.Scheduler.Schedule(UpdateReconAlertButtonView, 0.33f);
	}

	private void OnReconStateChange(GameRolesBehaviourSystem.CrewReconBehaviour sender)
	{
		switch (sender.TheState.Value)
		{
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.Meeting:
			// Contains guards against listing the same human twice in the trouble list.
			if (!_reconAlertedInTroubleHumans.Contains(sender.Controller))
			{
				_reconAlertedInTroubleHumans.Add(sender.Controller);
			}
			if (!Game.Controller.Recon.IsMeetCopsGangs.Value)
			{
				Game.Controller.Recon.IsMeetCopsGangs.Set(value: true);
			}
			break;
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.Chase:
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.Fight:
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.Returning:
			_reconAlertedInTroubleHumans.Remove(sender.Controller);
			break;
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.Returned:
			// Removing first keeps the human from appearing twice when Returned repeats.
			_reconAlertedFinishedHumans.Remove(sender.Controller);
			// The first return ever starts the collect tutorial. This path refreshes itself and
			// returns, so the shared refresh at the end is skipped.
			if (!Game.Controller.Recon.WasFirstTimeFinishRecon.Value)
			{
				Game.Controller.Recon.WasFirstTimeFinishRecon.Set(value: true);
				_isCollectTutorialStarted = true;
				_reconAlertedFinishedHumans.Add(sender.Controller);
				SortFinishedAlertHumansAtFirstStart();
				// Watches the post so that its change back to Crew counts as collecting the items.
				sender.Controller.Post.SChanged += Sender_Controller_Post_SChanged;
				ShowReturnedAlert();
				UpdateReconAlertButtonView();
				return;
			}
			else
			{
				_isCollectTutorialStarted = false;
				sender.Controller.Post.SChanged += Sender_Controller_Post_SChanged;
				_reconAlertedFinishedHumans.Add(sender.Controller);
				SortFinishedAlertHumansAtFirstStart();
			}
			break;
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.PreJail:
		case GameRolesBehaviourSystem.CrewReconBehaviour.ReconStates.PreHospital:
			// Only while no ending state is set. Removing and then re-adding moves the human to
			// the end of the list.
			if (sender.EndReconState.Value == GameRolesBehaviourSystem.CrewReconBehaviour.ReconEndingState.None)
			{
				if (_reconAlertedInJailHospitalHumans.Contains(sender.Controller))
				{
					_reconAlertedInJailHospitalHumans.Remove(sender.Controller);
				}
				_reconAlertedInJailHospitalHumans.Add(sender.Controller);
			}
			break;
		}
		UpdateReconAlertButtonView();
	}

	/// <summary>
	/// Unsubscribes itself on the change to Crew, so each subscription leads to at most one
	/// OnItemsCollected call.
	/// </summary>
	private void Sender_Controller_Post_SChanged(IHuman obj)
	{
		if (obj.Post.Value == HumanCharacteristic.Post.Crew)
		{
			obj.Post.SChanged -= Sender_Controller_Post_SChanged;
			OnItemsCollected(obj);
		}
	}

	private void OnEndReconStateChanged(GameRolesBehaviourSystem.CrewReconBehaviour obj)
	{
		// Once the ending becomes InHospital or InJail, the human leaves the jail/hospital list
		// and this recon's ending state is no longer watched. Other ending values only refresh the
		// view.
		if (obj.EndReconState.Value == GameRolesBehaviourSystem.CrewReconBehaviour.ReconEndingState.InHospital || obj.EndReconState.Value == GameRolesBehaviourSystem.CrewReconBehaviour.ReconEndingState.InJail)
		{
			_reconAlertedInJailHospitalHumans.Remove(obj.Controller);
			obj.EndReconState.SChanged -= OnEndReconStateChanged;
		}
		UpdateReconAlertButtonView();
	}

	private void UpdateAlertsTotalCount()
	{
		// For example, 1 in trouble, 0 in jail or hospital, 2 finished and 3 succeeded quests
		// gives an alert count of 6.
		int alertsCount = _reconAlertedInTroubleHumans.Count + _reconAlertedInJailHospitalHumans.Count + _reconAlertedFinishedHumans.Count;
		alertsCount += Game.Controller.User.Quests.SucceedQuestsCount.Value;
		_expandableMenuPresenter.AlertsCount = alertsCount;
		// Mirrors the alert image's own active flag, so this must run after the image is updated.
		_expandableMenuPresenter.ReconAlert = _alertImg.gameObject.activeSelf;
	}

	private void SortFinishedAlertHumansAtFirstStart()
	{
		// Sorts only when there are two or more entries, and refreshes only in that case.
		if (_reconAlertedFinishedHumans.Count >= 2)
		{
			List<GameRolesBehaviourSystem.CrewReconBehaviour> list = new List<GameRolesBehaviourSystem.CrewReconBehaviour>();
			for (int i = 0; i < _reconAlertedFinishedHumans.Count; i++)
			{
				if (_reconAlertedFinishedHumans[i].Behaviour is GameRolesBehaviourSystem.CrewReconBehaviour item)
				{
					list.Add(item);
				}
			}
			// Sorts by ascending ReconStartTime, so the recon that started earliest becomes index
			// 0 and is opened first by a click. For example, A started at 10 and B at 5 gives [B,
			// A].
			List<GameRolesBehaviourSystem.CrewReconBehaviour> list2 = (from crewBh in list
				orderby crewBh.ReconStartTime
				select crewBh).ToList();
			if (list2 != null)
			{
				List<IHuman> list3 = (from reconBeh in list2
					select reconBeh.Controller).ToList();
				if (list3 != null && list3.Count > 0)
				{
					// Replaces the list with the sorted copy. Humans whose behaviour is not a
					// CrewReconBehaviour are not in that copy.
					_reconAlertedFinishedHumans = list3;
				}
			}
			UpdateReconAlertButtonView();
		}
	}
}
