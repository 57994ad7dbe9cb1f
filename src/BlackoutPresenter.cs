/*
 * Positions and sizes a blackout overlay by switching between a full-screen image and a regular
 * image that is placed over a UI or world target and scaled by a radius.
 * _blackoutImageRectTransform remembers whichever image was activated last, so SetBlackoutRadius
 * must follow SetTargetPosition or SetTotalBlackout, the only places that assign it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackoutPresenter : ViewPresenter
{
	[SerializeField]
	private Image _totalBlackoutImage;
	[SerializeField]
	private Image _regularBlackoutImage;

	private RectTransform _blackoutImageRectTransform;

	public BlackoutPresenter()
	{
	}

	/// <summary>
	/// Оверлоад инитализации Хинтера.
	/// </summary>
	public void SetTargetPosition(RectTransform targetTransform, Canvas canvas, Vector2 offset, float rotation = 0)
	{
		_totalBlackoutImage.gameObject.SetActive(false);
		_regularBlackoutImage.gameObject.SetActive(true);
		_blackoutImageRectTransform = _regularBlackoutImage.GetComponent<RectTransform>();

		_blackoutImageRectTransform.SetUIPosition(targetTransform, canvas, offset, rotation);
	}

	/// <summary>
	/// Оверлоад инитализации Хинтера.
	/// </summary>
	public void SetTargetPosition(Vector3 targetPos, Canvas canvas, Camera camera, Vector2 offset, float rotation = 0)
	{
		_totalBlackoutImage.gameObject.SetActive(false);
		_regularBlackoutImage.gameObject.SetActive(true);
		_blackoutImageRectTransform = _regularBlackoutImage.GetComponent<RectTransform>();

		_blackoutImageRectTransform.SetWorldPosition(targetPos, camera, canvas, offset, rotation);
	}

	public void SetBlackoutRadius(float radius)
	{
		// The radius scales all three axes equally, e.g. 2 doubles the image in each direction;
		// after SetTotalBlackout it scales the full-screen image instead.
		_blackoutImageRectTransform.localScale = new Vector3(radius, radius, radius);
	}

	/// <summary>
	/// Кастомный метод для контроллера.
	/// </summary>
	public void SetTotalBlackout()
	{
		_regularBlackoutImage.gameObject.SetActive(false);
		_totalBlackoutImage.gameObject.SetActive(true);
		_blackoutImageRectTransform = _totalBlackoutImage.GetComponent<RectTransform>();
	}

}
