using UnityEngine;

/// <summary>
/// Class that handles targeting logic and mentor behaviour.
/// </summary>
public class MentorController
{
	private Canvas _canvas;
	private RectTransform _rectTransform;
	private MentorPresenter _presenter;

	/// <summary>
	/// Статический инстанс данного класса.
	/// </summary>
	private static MentorController _current;

	/// <summary>
	/// Конструктор.
	/// </summary>
	private MentorController()
	{
		// Needs a MentorPresenter under the main canvas; inactive ones are found too.
		_canvas = CanvasFinder.GetMainCanvas();
		_presenter = _canvas.GetComponentInChildren<MentorPresenter>(true);
		_rectTransform = _presenter.ViewBounds;
		
		// Starts hidden, which also detaches any tap handlers the presenter holds.
		HideMentor();
	}

	/// <summary>
	/// Сеттер возвращающий рект трансформ для презентера.
	/// </summary>
	public RectTransform PresenterRectTransform
	{
		get { return _rectTransform; }
	}

	/// <summary>
	/// Сводный синглтон для прямого доступа к данному классу.
	/// </summary>
	public static MentorController Current
	{
		get
		{
			if(_current == null)
			{
				_current = new MentorController();
			}
			return _current;
		}
	}
	
	/// <summary>
	/// Шелл вызов для показа хинта.
	/// </summary>
	public void ShowMentor(string tutorialName, string mentorPhrase, UIButtonCommand.OnClickedHandler onClickHandler, bool isBackActive = true)
	{
		// A null or empty name keeps the title already shown. Other names are shown in upper case.
		if (!string.IsNullOrEmpty(tutorialName))
		{
			this._presenter.SetupTutorialName(tutorialName.ToUpper());
		}

		_presenter.SetBackgroundActivity(isBackActive);
		SetupMentorPhrase(mentorPhrase);
		// The handler is attached to the tap button, and HideMentor detaches it again.
		SetupTapToContinueHandler(onClickHandler);

		_presenter.Show();
	}

	/// <summary>
	/// Шелл вызов для скрытия хинта.
	/// </summary>
	public void HideMentor()
	{
		_presenter.Hide();
	}

	/// <summary>
	/// Setups mentor text phrase.
	/// </summary>
	private void SetupMentorPhrase(string mentorPhrase)
	{
		_presenter.SetupMentorText(mentorPhrase);
	}

	/// <summary>
	/// Setups tap to continue handler.
	/// </summary>
	private void SetupTapToContinueHandler(UIButtonCommand.OnClickedHandler onClickHandler)
	{
		_presenter.SetupHandler(onClickHandler);
	}

	/// <summary>
	/// Drops the singleton instance.
	/// </summary>
	public static void Dispose()
	{
		// Only drops the reference. The next Current builds a new controller, which hides the
		// mentor.
		_current = null;
	}
}
