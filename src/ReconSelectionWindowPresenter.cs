/*
 * Offers two recon choices for one person, exploring or intimidating, and starts the one that is
 * picked. Init must supply the person before any click, and the buttons are wired up in Start.
 */
using System;
using Core.Messaging;
using DependecyInjection;
using UnityEngine;

public class ReconSelectionWindowPresenter : UIDataViewPresenter
{
	[SerializeField]
	private UIButtonPresenter _exploringButton;

	[SerializeField]
	private UIButtonPresenter _intimidateButton;

	private IHuman _human;

	public void Init(IHuman human)
	{
		_human = human;
	}

	private void Start()
	{
		SubscribeButtons();
	}

	private void SubscribeButtons()
	{
		_exploringButton.Command().Clicked += OnExploringButtonClick;
		_intimidateButton.Command().Clicked += OnIntimidateButtonClick;
	}

	private void UnsubscribeButtons()
	{
		_exploringButton.Command().Clicked -= OnExploringButtonClick;
		_intimidateButton.Command().Clicked -= OnIntimidateButtonClick;
	}

	private void OnExploringButtonClick(ViewPresenter button)
	{
		if (_human == null)
		{
			// With no person there is nothing to send, so a click before Init throws instead of
			// starting a recon.
			throw new NullReferenceException();
		}
		// All windows except the debug info window close. The person is then sent on an exploring
		// recon, and a ReconStartedMessage is posted on the global bus for other listeners.
		MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptTypes(WindowType.DebugInfoWindow);
		IEmployeesController service = DependencyResolver<IEmployeesController>.Resolve();
		service.ToRecon(_human.Id, ReconTypes.Exploring);
		IMessageBusPoster globalMessageBus = Messaging.GlobalMessageBus;
		ReconStartedMessage data = new ReconStartedMessage();
		globalMessageBus.Post(this, data);
	}

	private void OnIntimidateButtonClick(ViewPresenter button)
	{
		if (_human == null)
		{
			throw new NullReferenceException();
		}
		// Same steps as exploring, with the intimidate recon type.
		MonoSingleton<WindowsPool>.Instance.HideAllWindowsExceptTypes(WindowType.DebugInfoWindow);
		IEmployeesController service = DependencyResolver<IEmployeesController>.Resolve();
		service.ToRecon(_human.Id, ReconTypes.Intimidate);
		IMessageBusPoster globalMessageBus = Messaging.GlobalMessageBus;
		ReconStartedMessage data = new ReconStartedMessage();
		globalMessageBus.Post(this, data);
	}
}
