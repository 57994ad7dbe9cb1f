using UnityEngine;

/// <summary>
/// Class that handles targeting logic and blackout behaviour.
/// </summary>
public class BlackoutController
{
	private Canvas _canvas;
	private Camera _camera;
	private RectTransform _rectTransform;
	private BlackoutPresenter _presenter;

	/// <summary>
	/// Static instance of this class
	/// </summary>
	private static BlackoutController _current;

	/// <summary>
	/// Constructor.
	/// </summary>
	private BlackoutController()
	{
		// Runs on first access to Current. The main canvas must already contain a
		// BlackoutPresenter; inactive ones are found too.
		_canvas = CanvasFinder.GetMainCanvas();
		_camera = Camera.main;
		_presenter = _canvas.GetComponentInChildren<BlackoutPresenter>(true);
		_rectTransform = _presenter.ViewBounds;

		// Starts hidden, so the first Current call hides any blackout left showing.
		this.HideBlackout();
	}

	/// <summary>
	/// Return Blackout RectTransform instance
	/// </summary>
	public RectTransform PresenterRectTransform
	{
		get { return _rectTransform; }
	}

	/// <summary>
	/// Return singleton instance of this class.
	/// </summary>
	public static BlackoutController Current
	{
		get
		{
			// The instance is never cleared here, so it keeps the canvas, camera and presenter
			// found on first access.
			if (_current == null)
			{
				_current = new BlackoutController();
			}
			return _current;
		}
	}

	/// <summary>
	/// Shell call to show blackout
	/// </summary>
	public void ShowBlackout()
	{
	}

	/// <summary>
	/// Shell call to hide blackout.
	/// </summary>
	public void HideBlackout()
	{
		_presenter.Hide();
	}

	/// <summary>
	/// Shell call to set target position
	/// </summary>
	public void SetTargetPos(RectTransform targetTransform, Vector2 offset)
	{
		_presenter.SetTargetPosition(targetTransform, _canvas, offset);
	}

	/// <summary>
	/// Shell call to set target position
	/// </summary>
	public void SetTargetPos(Vector3 targetPos, Vector2 offset)
	{
		// World positions are projected through the main camera captured at construction.
		_presenter.SetTargetPosition(targetPos, _canvas, _camera, offset);
	}

	/// <summary>
	/// Shell call to set blackout radius
	/// </summary>
	/// <param name="radius">Radius.</param>
	public void SetBlackoutRadius(float radius)
	{
		_presenter.SetBlackoutRadius(radius);
	}

	/// <summary>
	/// Total blackout : shell call for entire screen dimming.
	/// </summary>
	public void SetTotalBlackout()
	{
		_presenter.SetTotalBlackout();
	}
}
