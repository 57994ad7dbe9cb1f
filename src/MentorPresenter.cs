using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс презентер для хинтера игры.
/// </summary>
public class MentorPresenter : ViewPresenter
{
	[SerializeField]
	private UILabelPresenter _mentorText;
	[SerializeField]
	private UILabelPresenter _tutorialName;
	[SerializeField]
	private UIButtonPresenter _tapToContinue;
	[SerializeField]
	private GameObject _back;

	/// <summary>
	/// The on click handlers list.
	/// </summary>
	private List<UIButtonCommand.OnClickedHandler> _onClickHandlers = new List<UIButtonCommand.OnClickedHandler>();

	public MentorPresenter()
	{
	}

	/// <summary>
	/// Инитит кнопку вызовом метода в контексте.
	/// </summary>
	public void SetupHandler(UIButtonCommand.OnClickedHandler buttonClickHandler)
	{
		// Null handlers are ignored.
		if (buttonClickHandler == null)
		{
			return;
		}

		// Kept in a list so Hide and OnDestroy can detach each one.
		_onClickHandlers.Add(buttonClickHandler);

		_tapToContinue.Command().Clicked += buttonClickHandler;
	}

	/// <summary>
	/// Setups background activity.
	/// </summary>
	public void SetBackgroundActivity(bool state)
	{
		_back.SetActive(state);
	}

	/// <summary>
	/// Setups mentor text phrase.
	/// </summary>
	public void SetupMentorText(string mentorPhrase)
	{
		_mentorText.SetText(mentorPhrase);
	}

	/// <summary>
	/// Setups tutorial name.
	/// </summary>
	public void SetupTutorialName(string tutorialName)
	{
		_tutorialName.SetText(tutorialName);
	}

	public override void Hide()
	{
		// Every Hide detaches all handlers, so each ShowMentor must pass its handler again.
		UnsubscribeButtonHandlers();

		base.Hide();
	}

	private void OnDestroy()
	{
		UnsubscribeButtonHandlers();
	}

	private void UnsubscribeButtonHandlers()
	{
		foreach(var handler in _onClickHandlers)
		{
			// During OnDestroy the button may already be destroyed.
			if(_tapToContinue != null)
			{
				_tapToContinue.Command().Clicked -= handler;
			}
		}
	}
}
