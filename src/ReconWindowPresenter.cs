/*
 * Drives a recon window that shows one recon crew member: their portrait and labels, an event
 * history log, a live progress timer, the loot bag and buttons for the recon states. Init must run
 * before Show. It binds the human and resolves their CrewReconBehaviour, falling back to the saved
 * reconer, and Show then runs InitUiData, which subscribes to the behaviour's state, journal and
 * bag events and fills every panel. State changes flow through UpdateButtonPanel, which also
 * switches the timer and status label. The arrow buttons cycle through the reconer list by calling
 * Init and InitUiData again. Hide cancels the scheduled progress refresh and drops the
 * subscriptions.
 */
#define UNITY_ASSERTIONS
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Diagnostics;
using System.Linq;
using DependecyInjection;
using GameRolesBehaviourSystem;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ReconWindowPresenter : UIDataViewPresenter
{
	[SerializeField] [Header( "Buttons" )] private UIButtonPresenter _endReconButton;

	[SerializeField] private UIButtonPresenter _backToReconButton;
	[SerializeField] private UIButtonPresenter _collectItemButton;
	[SerializeField] private UIButtonPresenter _toJailButton;
	[SerializeField] private UIButtonPresenter _toHospitalButton;
	[SerializeField] private UIButtonPresenter _runButton;

	[SerializeField] [Header( "Human" )] private Image _humanImage;

	[SerializeField] private UILabelPresenter _humanNameLabel;
	[SerializeField] private UILabelPresenter _humanReconStateLabel;
	[SerializeField] private UILabelPresenter _reconTypeLabel;
	[SerializeField] private UIButtonPresenter _humanButton;

	[SerializeField] [Header( "Scrolls" )] private CustomUiScrollView _historyLogScroll;

	[SerializeField] private CustomUiScrollView _reconInventoryScroll;

	[SerializeField] [Header( "Timers" )] private UILabelPresenter _reconDurationLabel;

	[SerializeField] private UIProgressBarPresenter _reconProgressPresenter;
	[SerializeField] private UILabelPresenter _statusReconer;
	[SerializeField] private float _progressUpdateTime = .5f;

	[SerializeField] [Header( "Inventory" )] private UILabelPresenter _inventoryCapacityLabel;

	[SerializeField] private UILabelPresenter _currencyCountLabel;
	[SerializeField] private UIButtonPresenter _leftItemButton;
	[SerializeField] private UIButtonPresenter _rightItemButton;
	[SerializeField] private GameObject _itemButtonPanel;

	[SerializeField] [Header( "Main Window Data" )] private UIButtonPresenter _leftCharSelectButton;

	[SerializeField] private UIButtonPresenter _rightCharSelectButton;
	[SerializeField] private UILabelPresenter _reconCharCounterLabel;
	[SerializeField] private GameObject _charSelectButtonPanel;

	private void Update()
	{
		if ( Input.GetKeyDown( KeyCode.I ) )
		{
			StartCoroutine( FillProgress( 5 ) );
		}
	}

	private IEnumerator FillProgress( float time )
	{
		float currentTime = 0;
		while ( currentTime < time )
		{
			_reconProgressPresenter.SetProgress( currentTime / time );
			currentTime += Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Id returned by the Director scheduler for the pending UpdateReconProgress call; kept so the
	/// refresh can be cancelled before rescheduling or on Hide.
	/// </summary>
	private uint _progressUpdateSchedular;
	private IHuman _human;
	private CrewReconBehaviour _crewRecon;
	/// <summary>
	/// Number of reconers in the employees list, read in Init; it decides whether the character
	/// arrows are shown.
	/// </summary>
	private int _totalReconCharacter;
	/// <summary>
	/// One-based position of the shown human in _reconers, or 0 when the human is not in the list;
	/// GetNextHuman and GetPreviousHuman index from it.
	/// </summary>
	private int _currentReconer;
	/// <summary>
	/// Colors written into both normal and disabled slots by SetButtonActive, so buttons look the
	/// same whether they are interactable or not; the inactive one is grey and half transparent.
	/// </summary>
	private readonly Color _activeColor = new Color( 1, 1, 1, 1 );
	private readonly Color _inactiveColor = new Color( .74f, .74f, .74f, .5f );

	/// <summary>
	/// Kept in step with the history scroll through the OnAddLogItem and OnRemoveLogItem callbacks,
	/// not by direct adds.
	/// </summary>
	private List<HistoryLogItemPresenter> _reconHistoryList = new List<HistoryLogItemPresenter>();
	/// <summary>
	/// Kept in step with the inventory scroll through the OnReconItemAdd and OnReconItemRemove
	/// callbacks; its order matches the bag item order.
	/// </summary>
	private List<ReconInventorySlotPresenter> _reconInventoryList = new List<ReconInventorySlotPresenter>();
	private IObservableReadonlyCollection<IHuman> _reconers;
	private const string CapacityFormat = "{0}/{1}";
	private const string ReconerReturningText = "RETURNING";
	private const string ReconerReturnedText = "RETURNED";
	private const string ReconerInJailText = "IN JAIL";
	private const string ReconerInHospitalText = "IN HOSPITAL";
	/// <summary>
	/// Bag size above which the inventory scroll arrows appear.
	/// </summary>
	private const int MinInventorySlot = 6;

	/// <summary>
	/// Unsubscribes from the previous human and behaviour first, because character switching calls
	/// Init again on a live window. Init itself subscribes to nothing; InitUiData does that
	/// afterwards.
	/// </summary>
	public void Init( IHuman human )
	{
		if ( _crewRecon != null )
		{
			_crewRecon.ReconEventHappend -= OnReconEventHappened;
			_crewRecon.Journal.EntryAdded -= HistoryLog_Journal_EntryAdded;
			_crewRecon.TheState.ValueChanged -= UpdateButtonPanel;
			_crewRecon.Bag.SoftCurrency.ValueChanged -= OnCurrencyValueChanged;
			_crewRecon.Bag.Items.CollectionChanged -= Bag_Items_CollectionChanged;
		}

		if ( _human != null )
		{
			_human.Post.ValueChanged -= Human_Post_ValueChanged;
		}

		_human = human;
		// The behaviour is null when the human is not currently in a recon; the saved reconer
		// lookup below covers that case.
		_crewRecon = _human.Behaviour as CrewReconBehaviour;

		var employeesController = Game.Controller.User.Employees as EmployeesController;

		if ( employeesController != null )
		{
			_reconers = employeesController.Reconers;

			// Position and total are read from the employees list on every Init, so the counter
			// stays correct after switching characters.
			_currentReconer = GetCurrentIdReconer( human );
			_totalReconCharacter = _reconers.Count;

			SetReconCharCounter( _currentReconer, _totalReconCharacter );

			// The fallback runs only when the Employees cast succeeds; without a behaviour from
			// either source the window cannot be filled, so it throws.
			if ( _crewRecon == null )
			{
				_crewRecon = employeesController.GetSavedReconer( _human );

				if ( _crewRecon == null )
				{
					throw new NullReferenceException();
				}
			}
		}
	}

	public override void Show()
	{
		base.Show();

		InitUiData();
	}

	/// <summary>
	/// Cancels the progress loop before unsubscribing so no scheduled refresh runs against a hidden
	/// window, then deselects the human.
	/// </summary>
	public override void Hide()
	{
		MonoSingleton<Director>.Instance.Scheduler.UnSchedule( _progressUpdateSchedular );
		UnsubscribeEvents();

		if ( _human != null )
		{
			_human.Select( false );
		}

		base.Hide();
	}

	public bool IsHumanEqual( IHuman human )
	{
		return human.Equals( _human );
	}

	/// <summary>
	/// Order matters: InitHistoryLog must fill the log before UpdateButtonPanel, and
	/// UpdateButtonPanel also starts or stops the progress timer through OnReconerStatusChanged.
	/// </summary>
	private void InitUiData()
	{
		InitButtons();
		InitHistoryLog();
		UpdateButtonPanel( _crewRecon.TheState.Value );
		InitHuman();
		InitReconTimer();
		InitInventory();

		InitMainWindowData();
	}

	/// <summary>
	/// Every click handler is removed before it is added, so repeated InitUiData calls from
	/// character switching never attach a handler twice.
	/// </summary>
	private void InitButtons()
	{
		_endReconButton.Command().Clicked -= OnEndReconButtonClicked;
		_backToReconButton.Command().Clicked -= OnBackToReconButton;
		_collectItemButton.Command().Clicked -= OnCollectItemButton;
		_toHospitalButton.Command().Clicked -= OnToHospitalButtonClicked;
		_toJailButton.Command().Clicked -= OnToJailButtonClicked;
		_runButton.Command().Clicked -= OnRunButtonClicked;

		_endReconButton.Command().Clicked += OnEndReconButtonClicked;
		_backToReconButton.Command().Clicked += OnBackToReconButton;
		_runButton.Command().Clicked += OnRunButtonClicked;
		// This subscription has no matching removal here; Init removes it from the old human and
		// UnsubscribeEvents removes it on Hide.
		_human.Post.ValueChanged += Human_Post_ValueChanged;

		_collectItemButton.Command().Clicked += OnCollectItemButton;
		_toHospitalButton.Command().Clicked += OnToHospitalButtonClicked;
		_toJailButton.Command().Clicked += OnToJailButtonClicked;

		if ( _crewRecon != null )
		{
			_crewRecon.TheState.ValueChanged += UpdateButtonPanel;
		}
	}

	private void UnsubscribeEvents()
	{
		_endReconButton.Command().Clicked -= OnEndReconButtonClicked;
		_backToReconButton.Command().Clicked -= OnBackToReconButton;
		_collectItemButton.Command().Clicked -= OnCollectItemButton;
		_toHospitalButton.Command().Clicked -= OnToHospitalButtonClicked;
		_toJailButton.Command().Clicked -= OnToJailButtonClicked;
		_runButton.Command().Clicked -= OnRunButtonClicked;

		// Button handlers are always removed, but model events are removed only when both a human
		// and a behaviour are bound.
		if ( _crewRecon == null || _human == null )
		{
			return;
		}

		_human.Post.ValueChanged -= Human_Post_ValueChanged;
		_crewRecon.TheState.ValueChanged -= UpdateButtonPanel;
		_crewRecon.ReconEventHappend -= OnReconEventHappened;
		_crewRecon.Journal.EntryAdded -= HistoryLog_Journal_EntryAdded;
		_crewRecon.TheState.ValueChanged -= UpdateButtonPanel;
		_crewRecon.Bag.SoftCurrency.ValueChanged -= OnCurrencyValueChanged;
		_crewRecon.Bag.Items.CollectionChanged -= Bag_Items_CollectionChanged;
	}

	/* Buttons block */

	private void SetEndReconButtonActive( bool active )
	{
		if ( active )
		{
			_endReconButton.Show();
		}
		else
		{
			_endReconButton.Hide();
		}
	}

	/// <summary>
	/// Closes the current window once the human becomes a patient or a prisoner, since recon
	/// actions no longer apply.
	/// </summary>
	private void Human_Post_ValueChanged( HumanCharacteristic.Post obj )
	{
		if ( obj == HumanCharacteristic.Post.Patient || obj == HumanCharacteristic.Post.Prisoner )
		{
			MonoSingleton<WindowsPool>.Instance.HideCurrentWindow();
		}
	}

	private void SetBackToReconButtonActive( bool active )
	{
		if ( active )
		{
			_backToReconButton.Show();
		}
		else
		{
			_backToReconButton.Hide();
		}
	}

	private void SetCollectReconItemsButtonActive( bool active )
	{
		if ( active )
		{
			_collectItemButton.Show();
		}
		else
		{
			_collectItemButton.Hide();
		}
	}

	private void SetToJailButtonActive( bool active )
	{
		if ( active )
		{
			_toJailButton.Show();
		}
		else
		{
			_toJailButton.Hide();
		}
	}

	private void SetToHospitalButtonActive( bool active )
	{
		if ( active )
		{
			_toHospitalButton.Show();
		}
		else
		{
			_toHospitalButton.Hide();
		}
	}

	private void SetRunButtonActive( bool active )
	{
		if ( active )
		{
			_runButton.Show();
		}
		else
		{
			_runButton.Hide();
		}
	}

	private void OnEndReconButtonClicked( ViewPresenter button )
	{
		TryReturnHuman();
	}

	private void OnRunButtonClicked( ViewPresenter button )
	{
		TryReturnHuman();
	}

	private void OnBackToReconButton( ViewPresenter button )
	{
		TryBackHumanToRecon();
	}

	/// <summary>
	/// Collects the loot through the resolved employees controller, then closes the current window.
	/// </summary>
	private void OnCollectItemButton( ViewPresenter button )
	{
		TryCollectItemFromRecon();
		MonoSingleton<WindowsPool>.Instance.HideCurrentWindow();
	}

	/// <summary>
	/// Sends the reconer to jail, refreshes the human's hint and opens the jail or hospital info
	/// window in place of this one.
	/// </summary>
	private void OnToJailButtonClicked( ViewPresenter button )
	{
		if ( _crewRecon != null )
		{
			_crewRecon.ToJail();
		}

		if ( _human != null )
		{
			Game.Controller.FindHumanHint( _human, false, false );
		}

		ShowJailHospitalWindow();
	}

	private void OnToHospitalButtonClicked( ViewPresenter button )
	{
		if ( _crewRecon != null )
		{
			_crewRecon.ToHospital();
		}

		if ( _human != null )
		{
			Game.Controller.FindHumanHint( _human, false, false );
		}

		ShowJailHospitalWindow();
	}

	/// <summary>
	/// Does nothing while already returning. In Meeting state the decision timer on the log item is
	/// stopped before Return is called, and the window closes afterwards; in other states the
	/// window stays open.
	/// </summary>
	private void TryReturnHuman()
	{
		if ( _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Returning )
		{
			return;
		}

		var stopTimer = false;

		if ( _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Meeting )
		{
			StopDecisionTimer();
			stopTimer = true;
		}

		_crewRecon.Return();

		if ( stopTimer )
		{
			MonoSingleton<WindowsPool>.Instance.HideCurrentWindow();
		}
	}

	/// <summary>
	/// Cancelling a return is possible only from Returning; in every other state the back button
	/// does nothing.
	/// </summary>
	private void TryBackHumanToRecon()
	{
		if ( _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Returning )
		{
			_crewRecon.CancelReturn();
		}
	}

	private void TryCollectItemFromRecon()
	{
		var employeesController = DependencyResolver<IEmployeesController>.Resolve();
		employeesController.CollectReconLoot( _crewRecon );
	}

	/// <summary>
	/// First swaps the timer and status label for the new state. It then makes all six buttons
	/// interactable with the active color, so a state that follows Chase or Fight is not left
	/// greyed out.
	/// </summary>
	private void UpdateButtonPanel( CrewReconBehaviour.ReconStates reconState )
	{
		OnReconerStatusChanged( reconState );

		SetButtonActive( true,
			_activeColor,
			_endReconButton,
			_collectItemButton,
			_backToReconButton,
			_toJailButton,
			_toHospitalButton,
			_runButton );

		switch ( reconState )
		{
			// Chase and Fight only grey out and disable the buttons; they keep the visibility from
			// the previous state.
			case CrewReconBehaviour.ReconStates.Chase:
			case CrewReconBehaviour.ReconStates.Fight:
				SetButtonActive( false,
					_inactiveColor,
					_endReconButton,
					_collectItemButton,
					_backToReconButton,
					_toJailButton,
					_toHospitalButton,
					_runButton );
				break;
			case CrewReconBehaviour.ReconStates.Returning:
				SetBackToReconButtonActive( true );
				SetEndReconButtonActive( false );
				SetCollectReconItemsButtonActive( false );
				SetToJailButtonActive( false );
				SetToHospitalButtonActive( false );
				SetRunButtonActive( false );
				break;
			case CrewReconBehaviour.ReconStates.Returned:
				SetBackToReconButtonActive( false );
				SetEndReconButtonActive( false );
				SetCollectReconItemsButtonActive( true );
				SetToJailButtonActive( false );
				SetToHospitalButtonActive( false );
				SetRunButtonActive( false );
				break;
			case CrewReconBehaviour.ReconStates.PreJail:
				SetToJailButtonActive( true );
				SetToHospitalButtonActive( false );
				SetBackToReconButtonActive( false );
				SetEndReconButtonActive( false );
				SetCollectReconItemsButtonActive( false );
				SetRunButtonActive( false );
				break;
			case CrewReconBehaviour.ReconStates.PreHospital:
				SetToJailButtonActive( false );
				SetToHospitalButtonActive( true );
				SetBackToReconButtonActive( false );
				SetEndReconButtonActive( false );
				SetCollectReconItemsButtonActive( false );
				SetRunButtonActive( false );
				break;
			case CrewReconBehaviour.ReconStates.Meeting:
				SetToJailButtonActive( false );
				SetToHospitalButtonActive( false );
				SetBackToReconButtonActive( false );
				SetEndReconButtonActive( false );
				SetCollectReconItemsButtonActive( false );
				SetRunButtonActive( true );
				break;
			// Any other state, such as PreMeeting, shows only the end recon button.
			default:
				SetBackToReconButtonActive( false );
				SetEndReconButtonActive( true );
				SetCollectReconItemsButtonActive( false );
				SetToJailButtonActive( false );
				SetToHospitalButtonActive( false );
				SetRunButtonActive( false );
				break;
		}
	}

	/// <summary>
	/// The police building wins when both police and hospital behaviours exist. With neither, an
	/// error is logged and the window opens without a building.
	/// </summary>
	private void ShowJailHospitalWindow()
	{
		var employeesController = Game.Controller.User.Employees as EmployeesController;
		var hospitalBehaviour = employeesController.GetHospitalBehaviour( _human );
		var policeBehaviour = employeesController.GetPoliceBehaviour( _human );

		IBuildingBehaviourController behaviour = null;

		if ( policeBehaviour != null )
		{
			behaviour = policeBehaviour;
		}
		else if ( hospitalBehaviour != null )
		{
			behaviour = hospitalBehaviour;
		}
		else
		{
			Debug.LogError( "InGameHUDController: Something wrong!!!!" );
		}

		// Reuses the pooled window controller when one exists; otherwise a new one is created at
		// middle priority.
		var windowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType( WindowType.JailHospitalInfoWindow ) as JailHospitalInfoWindowController;

		if ( windowController == null )
		{
			windowController = new JailHospitalInfoWindowController( WindowsPriority.MiddlePriority );
		}

		if ( behaviour != null )
		{
			windowController.SetBuildingBehaviour( behaviour );
		}

		windowController.Init();

		// An already active window is hidden and shown again so it redisplays with the new
		// building behaviour.
		if ( MonoSingleton<WindowsPool>.Instance.ActiveWindows.Contains( windowController ) )
		{
			MonoSingleton<WindowsPool>.Instance.HideWindow( windowController );
		}

		MonoSingleton<WindowsPool>.Instance.ShowWindow( windowController );

		// Leaves only the newly current window and any debug info window open.
		MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptCurrentAndTypes( WindowType.DebugInfoWindow );
	}

	/* HistoryLog block BEGIN*/

	private void InitHistoryLog()
	{
		_crewRecon.Journal.EntryAdded += HistoryLog_Journal_EntryAdded;
		InitPreviousRecord();
		// Scrolls to the last record after a delay of twice the current frame time, in addition to
		// the direct scroll inside InitPreviousRecord.
		MonoSingleton<Director>.Instance.Scheduler.Schedule( MoveToLastLogRecord, Time.deltaTime * 2 );
	}

	private void MoveToLastLogRecord()
	{
		_historyLogScroll.MoveToLastElement();
	}

	/// <summary>
	/// Live journal entries get a decision timer in both PreMeeting and Meeting, unlike rebuilt
	/// records, which get one only in Meeting.
	/// </summary>
	private void HistoryLog_Journal_EntryAdded( ReconEventEntry obj )
	{
		var time = obj.Time;
		var message = obj.Event.Info;
		var useTimer = _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.PreMeeting
						|| _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Meeting;

		AddLogItem( time, message, useTimer );
	}

	/// <summary>
	/// Rebuilds the log from the journal after clearing it. Entries with no event are skipped. Only
	/// the record whose index equals the record count minus one gets a timer, and only in Meeting;
	/// with four records that is index 3.
	/// </summary>
	private void InitPreviousRecord()
	{
		RemoveLogItem();

		var journal = _crewRecon.Journal;
		var index = 0;
		foreach ( var entry in journal.Entities )
		{
			if ( entry.Event == null )
			{
				continue;
			}

			var time = entry.Time;
			var message = entry.Event.Info;
			// index counts only the records that were added, so it is compared with the journal's
			// total record count.
			var useTimer = index == journal.GetRecordsCount() - 1
						&& _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Meeting;

			AddLogItem( time, message, useTimer );
			index++;
		}

		_historyLogScroll.MoveToLastElement();
	}

	/// <summary>
	/// Adds the event with a timer only in Meeting state and scrolls to it.
	/// </summary>
	private void OnReconEventHappened( ReconEvent e, long time )
	{
		var useTimer = _crewRecon.TheState.Value == CrewReconBehaviour.ReconStates.Meeting;

		AddLogItem( time, e.Info, useTimer );

		_historyLogScroll.MoveToLastElement();
	}

	/// <summary>
	/// The scroll's add callback, OnAddLogItem, registers the new item in _reconHistoryList. The
	/// time is in ticks, so 600,000,000 ticks become a one minute TimeSpan before formatting.
	/// </summary>
	private void AddLogItem( long time, string message, bool useTimer )
	{
		var itemObject = _historyLogScroll.AddScrollElement( OnAddLogItem );

		var item = itemObject.transform.GetComponent<HistoryLogItemPresenter>();

		if ( item != null )
		{
			var timeSpan = TimeSpan.FromTicks( time );

			var timeMessage = Formating.TimeToString( timeSpan );

			item.SetLogData( _crewRecon, timeMessage, message, useTimer );

			// Only timer items are subscribed, so UnSubscribeMeetingTimerAction can release them
			// by their IsUseTimer flag.
			if ( useTimer )
			{
				item.OnDecisionTimerEndEvent += OnTimerEndAction;
				item.OnDecisionTimerStopEvent += OnTimerStopAction;
			}
		}
	}

	/// <summary>
	/// The count is read first because each removal shrinks _reconHistoryList through
	/// OnRemoveLogItem; removing index 0 that many times empties the scroll.
	/// </summary>
	private void RemoveLogItem()
	{
		var count = _reconHistoryList.Count;

		for ( var i = 0; i < count; i++ )
		{
			_historyLogScroll.RemoveElement( 0, OnRemoveLogItem );
		}
	}

	private void UpdateLogScroll()
	{
	}

	private void OnTimerEndAction()
	{
		UnSubscribeMeetingTimerAction();
		Debug.LogFormat( "ReconWindowPresenter.OnTimerEndAction - OK" );
	}

	/// <summary>
	/// Releases every timer item and clears its flag, so afterwards GetHistoryLogWithTimer finds
	/// nothing and StopDecisionTimer does nothing.
	/// </summary>
	private void UnSubscribeMeetingTimerAction()
	{
		for ( var i = 0; i < _reconHistoryList.Count; i++ )
		{
			if ( _reconHistoryList[i].IsUseTimer )
			{
				_reconHistoryList[i].OnDecisionTimerEndEvent -= OnTimerEndAction;
				_reconHistoryList[i].OnDecisionTimerStopEvent -= OnTimerStopAction;
				_reconHistoryList[i].SetIsUseTimer( false );
			}
		}
	}

	private void OnTimerStopAction()
	{
		UnSubscribeMeetingTimerAction();
		Debug.LogFormat( "ReconWindowPresenter.OnTimerStopAction - OK" );
	}

	/// <summary>
	/// Used by TryReturnHuman in Meeting state; stops the first log item that still runs a timer,
	/// if any.
	/// </summary>
	private void StopDecisionTimer()
	{
		var log = GetHistoryLogWithTimer();

		if ( log != null )
		{
			log.StopDecisionTimer();
		}
	}

	private HistoryLogItemPresenter GetHistoryLogWithTimer()
	{
		return _reconHistoryList.Find( log => log.IsUseTimer );
	}

	private void OnAddLogItem( GameObject item )
	{
		var logItem = item.transform.GetComponent<HistoryLogItemPresenter>();

		if ( logItem != null )
		{
			_reconHistoryList.Add( logItem );
		}
	}

	private void OnRemoveLogItem( GameObject item )
	{
		var logItem = item.transform.GetComponent<HistoryLogItemPresenter>();

		if ( logItem != null )
		{
			_reconHistoryList.Remove( logItem );
		}
	}

	/* HistoryLog block END */

	/* Human block BEGIN */
	private void InitHuman()
	{
		if ( _human == null )
		{
			return;
		}

		HumanPresenter model = _human.GetPresenter();

		if ( model == null )
		{
			return;
		}

		_humanImage.sprite = model.FullSizeAvatarSprite;
		_humanNameLabel.SetText( _human.DisplayName );
		_humanReconStateLabel.SetText( $"{_crewRecon.Type}" );
		// Shows the recon type followed by " for", uppercased.
		_reconTypeLabel.SetText( string.Format( "{0} for", _crewRecon.Type ).ToUpper() );
		_humanButton.Command().Clicked -= OnHumanButtonClicked;
		_humanButton.Command().Clicked += OnHumanButtonClicked;
	}

	private void OnHumanButtonClicked( ViewPresenter button )
	{
		if ( _human == null )
		{
			return;
		}

		ShowHumanDetailedWindow();
	}

	/// <summary>
	/// Does nothing when the card window is already current. Otherwise it reuses or creates the
	/// card controller, sets priority 17 when any window is active, loads the human's presenter and
	/// shows it.
	/// </summary>
	private void ShowHumanDetailedWindow()
	{
		var windowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType( WindowType.CardWindow ) as CardWindowController;

		if ( MonoSingleton<WindowsPool>.Instance.CurrentWindow.Value == windowController )
		{
			return;
		}

		if ( windowController == null )
		{
			windowController = new CardWindowController( WindowsPriority.MiddlePriority );
			windowController.InitWindow();
		}

		if ( MonoSingleton<WindowsPool>.Instance.GetAllActiveWindows().Count > 0 )
		{
			windowController.SetPriority( 17 );
		}

		var model = _human.GetPresenter();
		windowController.UpdateHumanInfo( model );
		MonoSingleton<WindowsPool>.Instance.ShowWindow( windowController );
	}

	/* Human block END */

	/* Timer block BEGIN*/

	private void InitReconTimer()
	{
		if ( _crewRecon == null )
		{
			return;
		}

		UpdateReconProgress();
	}

	/// <summary>
	/// Sets the duration label and the progress bar, then reschedules itself every
	/// _progressUpdateTime seconds (0.5 by default). The old id is cancelled first so only one
	/// refresh is ever pending.
	/// </summary>
	private void UpdateReconProgress()
	{
		if ( _crewRecon == null )
		{
			return;
		}

		// ReconDuration is in ticks, as are the journal times.
		var timer = TimeSpan.FromTicks( _crewRecon.ReconDuration );
		var timerMessage = Formating.TimeToString( timer );
		_reconDurationLabel.SetText( $"{timerMessage}" );

		var progress = _crewRecon.Progress;
		_reconProgressPresenter.SetProgress( progress );

		MonoSingleton<Director>.Instance.Scheduler.UnSchedule( _progressUpdateSchedular );
		_progressUpdateSchedular = MonoSingleton<Director>.Instance.Scheduler.Schedule( UpdateReconProgress, _progressUpdateTime );
	}

	private void SetReconerStatusActivity( bool isActive )
	{
		if ( isActive )
		{
			_statusReconer.Show();
		}
		else
		{
			_statusReconer.Hide();
		}
	}

	/// <summary>
	/// Turning the timer on starts the self-rescheduling refresh; turning it off cancels it and
	/// hides the duration label.
	/// </summary>
	private void SetReconTimerActivity( bool isActive )
	{
		if ( isActive )
		{
			UpdateReconProgress();
			_reconDurationLabel.Show();
		}
		else
		{
			MonoSingleton<Director>.Instance.Scheduler.UnSchedule( _progressUpdateSchedular );
			_reconDurationLabel.Hide();
		}
	}

	/// <summary>
	/// Returning, Returned, PreJail and PreHospital replace the running timer with a fixed status
	/// text; every other state shows the live timer and hides the status.
	/// </summary>
	private void OnReconerStatusChanged( CrewReconBehaviour.ReconStates reconState )
	{
		switch ( reconState )
		{
			case CrewReconBehaviour.ReconStates.Returning:
				SetReconTimerActivity( false );
				SetReconerStatusActivity( true );
				_statusReconer.SetText( ReconerReturningText );
				break;
			case CrewReconBehaviour.ReconStates.Returned:
				SetReconTimerActivity( false );
				SetReconerStatusActivity( true );
				_statusReconer.SetText( ReconerReturnedText );
				break;
			case CrewReconBehaviour.ReconStates.PreJail:
				SetReconTimerActivity( false );
				SetReconerStatusActivity( true );
				_statusReconer.SetText( ReconerInJailText );
				break;
			case CrewReconBehaviour.ReconStates.PreHospital:
				SetReconTimerActivity( false );
				SetReconerStatusActivity( true );
				_statusReconer.SetText( ReconerInHospitalText );
				break;
			default:
				SetReconTimerActivity( true );
				SetReconerStatusActivity( false );
				break;
		}
	}

	/* Timer block END */

	/* Bag and Inventory block BEGIN */

	private void InitInventory()
	{
		if ( _crewRecon == null )
		{
			return;
		}

		var softCoinCount = _crewRecon.Bag.SoftCurrency;
		_currencyCountLabel.SetText( $"{softCoinCount.Value}" );

		UpdateInventoryCapacity();
		UpdateReconInventory();

		_crewRecon.Bag.SoftCurrency.ValueChanged += OnCurrencyValueChanged;
		_crewRecon.Bag.Items.CollectionChanged += Bag_Items_CollectionChanged;

		_leftItemButton.Command().Clicked -= OnLeftItemButtonClicked;
		_rightItemButton.Command().Clicked -= OnRightItemButtonClicked;

		_leftItemButton.Command().Clicked += OnLeftItemButtonClicked;
		_rightItemButton.Command().Clicked += OnRightItemButtonClicked;
	}

	/// <summary>
	/// On Add or Replace, walks the bag indices up to the slot count and fills each empty slot
	/// through AddReconItem. Every action, including Remove and Reset, then refreshes the capacity
	/// label and the arrow visibility.
	/// </summary>
	private void Bag_Items_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
	{
		if ( e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add
			|| e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace )
		{
			for ( var i = 0; i < _crewRecon.Bag.Count; i++ )
			{
				if ( i >= _reconInventoryList.Count )
				{
					break;
				}

				if ( !_reconInventoryList[i].IsSlotEmpty )
				{
					continue;
				}

				// AddReconItem stores into the first empty slot, which is normally slot i because
				// the slots before it are filled.
				AddReconItem( _crewRecon.Bag.Items[i] );
			}
		}

		UpdateInventoryCapacity();
		UpdateItemButton();
	}

	private void OnCurrencyValueChanged( int value )
	{
		_currencyCountLabel.SetText( $"{value}" );
	}

	private void UpdateInventoryCapacity()
	{
		if ( _crewRecon == null )
		{
			return;
		}

		// Bag count over capacity; three items in an eight slot bag show "3/8".
		var capacity = string.Format( CapacityFormat, _crewRecon.Bag.Count, _crewRecon.ReconBagCapacity );
		_inventoryCapacityLabel.SetText( capacity );
	}

	/// <summary>
	/// Clears the filled slots, then sizes the scroll to the bag capacity. CreateAllElements
	/// reports its slots through OnReconItemAdd and OnReconItemRemove, so _reconInventoryList
	/// matches the scroll before slot i gets bag item i.
	/// </summary>
	private void UpdateReconInventory()
	{
		ClearSlotWithItem();

		var elementCountRequiredInScroll = _crewRecon.ReconBagCapacity;

		_reconInventoryScroll.SetElementCount( elementCountRequiredInScroll );
		_reconInventoryScroll.CreateAllElements( true, OnReconItemAdd, OnReconItemRemove );

		for ( var i = 0; i < _crewRecon.Bag.Count; i++ )
		{
			if ( i >= _reconInventoryList.Count )
			{
				break;
			}

			if ( !_reconInventoryList[i].IsSlotEmpty )
			{
				continue;
			}

			_reconInventoryList[i].StoreItem( _crewRecon.Bag.Items[i] );
		}

		UpdateItemButton();
	}

	private void ClearSlotWithItem()
	{
		for ( var i = 0; i < _reconInventoryList.Count; i++ )
		{
			if ( _reconInventoryList[i].IsSlotEmpty )
			{
				continue;
			}

			_reconInventoryList[i].StoreItem( null );
		}
	}

	/// <summary>
	/// New slots are emptied before registration so the fill loops treat them as free.
	/// </summary>
	private void OnReconItemAdd( GameObject reconItem )
	{
		var reconSlot = reconItem.GetComponent<ReconInventorySlotPresenter>();

		if ( reconSlot != null )
		{
			reconSlot.StoreItem( null );
			_reconInventoryList.Add( reconSlot );
		}
	}

	/// <summary>
	/// Appends one more slot when the bag holds more items than there are slots, then stores the
	/// item in the first empty slot; when no slot is empty, the item is not shown.
	/// </summary>
	private void AddReconItem( ReconBag.ItemContainer item )
	{
		if ( _crewRecon.Bag.Count > _reconInventoryList.Count )
		{
			_reconInventoryScroll.AddScrollElement( OnReconItemAdd );
		}

		var emptyReconSlot = _reconInventoryList.Find( slot => slot.IsSlotEmpty );

		if ( emptyReconSlot != null )
		{
			emptyReconSlot.StoreItem( item );
		}
	}

	private void OnReconItemRemove( GameObject reconItem )
	{
		var reconSlot = reconItem.GetComponent<ReconInventorySlotPresenter>();

		if ( reconSlot != null )
		{
			reconSlot.StoreItem( null );
			_reconInventoryList.Remove( reconSlot );
		}
	}

	/// <summary>
	/// The arrows appear only when the bag holds more than MinInventorySlot items: six items hide
	/// them, seven show them.
	/// </summary>
	private void UpdateItemButton()
	{
		if ( _crewRecon == null )
		{
			return;
		}

		if ( _crewRecon.Bag.Count > MinInventorySlot )
		{
			ShowItemButtons();
		}
		else
		{
			HideItemButtons();
		}
	}

	private void ShowItemButtons()
	{
		_itemButtonPanel.SetActive( true );
	}

	private void HideItemButtons()
	{
		_itemButtonPanel.SetActive( false );
	}

	private void OnLeftItemButtonClicked( ViewPresenter button )
	{
		_reconInventoryScroll.MoveScrollLeftByItemSize();
	}

	private void OnRightItemButtonClicked( ViewPresenter button )
	{
		_reconInventoryScroll.MoveScrollRightByItemSize();
	}

	/* Bag and Inventory block END */

	/* MainWindow block BEGIN */

	private void InitMainWindowData()
	{
		_leftCharSelectButton.Command().Clicked -= OnLeftCharacterSelectButtonClicked;
		_rightCharSelectButton.Command().Clicked -= OnRightCharacterSelectButtonClicked;

		_leftCharSelectButton.Command().Clicked += OnLeftCharacterSelectButtonClicked;
		_rightCharSelectButton.Command().Clicked += OnRightCharacterSelectButtonClicked;

		UpdateCharacterSelectButton();
	}

	private void UpdateCharacterSelectButton()
	{
		if ( _totalReconCharacter > 1 )
		{
			ShowCharacterSelectButton();
		}
		else
		{
			HideCharacterSelectButton();
		}
	}

	private void ShowCharacterSelectButton()
	{
		_charSelectButtonPanel.SetActive( true );
	}

	private void HideCharacterSelectButton()
	{
		_charSelectButtonPanel.SetActive( false );
	}

	/// <summary>
	/// Reuses the "{0}/{1}" format, so the second of five reconers shows "2/5".
	/// </summary>
	private void SetReconCharCounter( int current, int total )
	{
		var charCountData = string.Format( CapacityFormat, current, total );
		_reconCharCounterLabel.SetText( charCountData );
	}

	/// <summary>
	/// Switching characters calls Init, which drops the old human's subscriptions, and then
	/// InitUiData to rebuild every panel for the new human without calling Show again.
	/// </summary>
	private void OnLeftCharacterSelectButtonClicked( ViewPresenter button )
	{
		var newHuman = GetPreviousHuman();
		if ( newHuman != null )
		{
			Game.Controller.FindHumanHint( newHuman, false, false, false );
			Init( newHuman );
			InitUiData();
		}
	}

	private void OnRightCharacterSelectButtonClicked( ViewPresenter button )
	{
		var newHuman = GetNextHuman();
		if ( newHuman != null )
		{
			Game.Controller.FindHumanHint( newHuman, false, false, false );
			Init( newHuman );
			InitUiData();
		}
	}

	/// <summary>
	/// Returns a one-based position so the counter can show it directly; 0 means the list is
	/// missing or the human is not in it.
	/// </summary>
	private int GetCurrentIdReconer( IHuman human )
	{
		if ( _reconers == null )
		{
			return 0;
		}

		for ( var i = 0; i < _reconers.Count; i++ )
		{
			if ( _reconers[i].Equals( human ) )
			{
				return i + 1;
			}
		}

		return 0;
	}

	private IHuman GetNextHuman()
	{
		IHuman human = null;

		if ( _reconers == null )
		{
			return human;
		}

		// _currentReconer is one-based, so used as a zero-based index it already points to the
		// next human; from the last of three (3) it wraps to index 0.
		var nextIndex = ( _currentReconer >= _reconers.Count ) ? 0 : _currentReconer;
		human = _reconers[nextIndex];

		return human;
	}

	private IHuman GetPreviousHuman()
	{
		IHuman human = null;

		if ( _reconers == null )
		{
			return human;
		}

		// Converts the one-based position to the previous zero-based index (current minus 2) and
		// wraps to the last entry from the first; with three reconers, 1 gives index 2 and 3 gives
		// index 1.
		var prevIndex = ( _currentReconer - 1 <= 0 ) ? _reconers.Count - 1 : _currentReconer - 2;
		human = _reconers[prevIndex];

		return human;
	}

	/* MainWindow block END */

	private void SetButtonActive( bool isActive, Color color, params UIButtonPresenter[] buttons )
	{
		for ( var i = 0; i < buttons.Length; i++ )
		{
			var button = buttons[i].GetButton();
			button.interactable = isActive;

			var colorBlock = button.colors;
			colorBlock.disabledColor = color;
			colorBlock.normalColor = color;
			button.colors = colorBlock;
		}
	}

	private void AddingLogToHistoryLogSimpleTest()
	{
		var message = string.Format( "Some interesting happened with {0} at {1}", _human.DisplayName, Time.time );

		AddLogItem( System.DateTime.Now.Second, message, false );
	}

	private void AddingLogToHistoryLogTimerTest()
	{
		var message = string.Format( "Some interesting happened with {0} at {1}", _human.DisplayName, Time.time );

		AddLogItem( System.DateTime.Now.Second, message, true );
	}
}
