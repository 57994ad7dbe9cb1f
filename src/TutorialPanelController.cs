/*
 * Shows a watch-tutorial button while any of three tutorial trigger counts is above zero, and
 * opens the tutorial link when it is clicked. Each grow, hire or successful sale message lowers
 * its own count by one, never below zero. Once all three counts reach zero, the controller
 * unsubscribes and hides the button. The caller can read the counts back through GetState.
 */
using Core.Messaging;
using UnityEngine;

public class TutorialPanelController
	: RootPanelController,
  IHandleMessage<StartGrowStrainMessage>, IHandleMessage<PlantTradeMessage>, IHandleMessage<HireHumanMessage>
{
	[SerializeField]
	UIButtonPresenter _watchTutorialButton;

	TutorialButtonState _state;
	public void Init(TutorialButtonState state)
	{
		// A null state is replaced by a new TutorialButtonState, whose counts then decide whether
		// the button appears at all.
		_state = state ?? new TutorialButtonState();
		if (!ShouldShowTutorialButton())
		{
			_watchTutorialButton.gameObject.SetActive(false);
			return;
		}
		Resume();
	}

	public TutorialButtonState GetState()
	{
		return this._state;
	}

	public void Resume()
	{
		// Subscribing comes before UpdateState, so if the counts are already zero, UpdateState
		// undoes the subscription at once.
		Subscribe();
		UpdateState();
	}

	public void Pause()
	{
		Unsubscribe();
		_watchTutorialButton.gameObject.SetActive(false);
	}

	private void UpdateState()
	{
		bool shouldShow = ShouldShowTutorialButton();
		if (!shouldShow)
		{
			Unsubscribe();
		}
		_watchTutorialButton.gameObject.SetActive(shouldShow);
	}

	private void WatchTutorialButton_Click(ViewPresenter button)
	{
		Messaging.GlobalMessageBus.Post(this, new TutorialWatchMessage("main screen"));
		Application.OpenURL(GameConstants.UI.GreetingWindow.WatchTutorialURL);
	}

	private bool ShouldShowTutorialButton()
	{
		return !(_state.GrowTriggerCount == 0
			&& _state.HiredStaffTriggerCount == 0
			&& _state.SalesTriggerCount == 0);
	}

	private void Subscribe()
	{
		Messaging.GlobalMessageBus.Subscribe<StartGrowStrainMessage>(this);
		Messaging.GlobalMessageBus.Subscribe<HireHumanMessage>(this);
		Messaging.GlobalMessageBus.Subscribe<PlantTradeMessage>(this);
		_watchTutorialButton.Command().Clicked += WatchTutorialButton_Click;
	}

	private void Unsubscribe()
	{
		Messaging.GlobalMessageBus.Unsubscribe<StartGrowStrainMessage>(this);
		Messaging.GlobalMessageBus.Unsubscribe<HireHumanMessage>(this);
		Messaging.GlobalMessageBus.Unsubscribe<PlantTradeMessage>(this);
		_watchTutorialButton.Command().Clicked -= WatchTutorialButton_Click;
	}

	public void Handle(object sender, StartGrowStrainMessage message)
	{
		if (_state.GrowTriggerCount > 0)
		{
			_state.GrowTriggerCount--;
			UpdateState();
		}
	}

	public void Handle(object sender, HireHumanMessage message)
	{
		if (_state.HiredStaffTriggerCount > 0)
		{
			_state.HiredStaffTriggerCount--;
			UpdateState();
		}
	}

	public void Handle(object sender, PlantTradeMessage message)
	{
		// Failed trades do not count toward the sales trigger.
		if (message.Success && _state.SalesTriggerCount > 0)
		{
			_state.SalesTriggerCount--;
			UpdateState();
		}
	}
}
