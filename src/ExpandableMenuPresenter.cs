/*
 * Runs a menu that a button click opens in two animated stages. First the background grows from
 * its hidden size to an intermediate height, then it stretches to full height while the item panel
 * slides into place. Collapsing plays both stages in reverse and turns off the panels only at the
 * end. Each stage is a LeanTween value tween on this GameObject, and its progress is kept in
 * _scaledPecent or _expandedPercent, so a tween that interrupts another starts from the current
 * value. Show must run first, because it computes _heightDeltaHalf and subscribes the click
 * handler; Hide reverses both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandableMenuPresenter : ViewPresenter
{
	[Header("Menu UI")]
	[SerializeField]
	private UIButtonPresenter _menuButtonPresenter;

	[SerializeField]
	private RectTransform _background;

	[SerializeField]
	private RectTransform _itemsPanel;

	[Header("Alerts")]
	[SerializeField]
	private GameObject _alertsBadge;

	[SerializeField]
	private Text _alertText;

	[SerializeField]
	private GameObject _reconAlert;

	[Header("Menu Button")]
	[SerializeField]
	private Image _menuButtonImage;

	[SerializeField]
	private Sprite _menuButtonCollapsedSprite;

	[SerializeField]
	private Sprite _menuButtonExpandedSprite;

	[SerializeField]
	[Header("Notifications UI")]
	private RectTransform _notificationBage;

	[SerializeField]
	private Text _notificationText;

	[Header("Background")]
	[SerializeField]
	[Header("Animation Settings")]
	private float _backgroundHiddenHeight;

	[SerializeField]
	private float _backgroundVisibleHeight;

	[SerializeField]
	private float _backgroundHiddenWidth;

	[SerializeField]
	private float _backgroundVisibleWidth;

	/// <summary>
	/// Height reached at the end of the first stage; the second stage grows from here to
	/// _backgroundVisibleHeight.
	/// </summary>
	[SerializeField]
	private float _backgroundHeightBeforeExpand;

	[SerializeField]
	private float _backgroundScaleTime;

	[SerializeField]
	private AnimationCurve _backgroundScaleUpAnimationCurve;

	[SerializeField]
	private AnimationCurve _backgroundScaleDownAnimationCurve;

	[Header("Items")]
	[SerializeField]
	private float _expandTime;

	[SerializeField]
	private float _itemsHiddenVerticalPosition;

	[SerializeField]
	private float _itemsVisibleVerticalPosition;

	[SerializeField]
	private AnimationCurve _expandAnimationCurve;

	[SerializeField]
	private AnimationCurve _collapseAnimationCurve;

	private int _alertsCount;

	private bool _reconAlertActive;

	/// <summary>
	/// Curve output from the last tween update, where 0 means collapsed and 1 means fully open; the
	/// next tween begins from this value.
	/// </summary>
	private float _expandedPercent;

	private float _scaledPecent;

	/// <summary>
	/// Negated half of the first-stage height gain, used as the background's anchored y when open.
	/// For example, hidden height 40 and before-expand height 100 give -30.
	/// </summary>
	private float _heightDeltaHalf;

	public bool Expanded { get; private set; }

	public int AlertsCount
	{
		get
		{
			return _alertsCount;
		}
		set
		{
			_alertsCount = value;
			_alertText.text = _alertsCount.ToString();
			// The badge stays hidden while the menu is expanded, even when the count is positive,
			// but the text still updates.
			_alertsBadge.SetActive(_alertsCount > 0 && !Expanded);
		}
	}

	public bool ReconAlert
	{
		get
		{
			return _reconAlertActive;
		}
		set
		{
			_reconAlertActive = value;
			UpdateReconAlert();
		}
	}

	public void ExpandMenu(bool animated = false)
	{
		Expanded = true;
		// CollapseMenu turns the badge back on from _alertsCount.
		_alertsBadge.SetActive(false);
		UpdateReconAlert();
		_menuButtonImage.sprite = _menuButtonExpandedSprite;
		if (animated)
		{
			AnimateMenuExpand(true);
			return;
		}
		_itemsPanel.gameObject.SetActive(true);
		_background.gameObject.SetActive(true);
		_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _backgroundVisibleWidth);
		_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _backgroundVisibleHeight);
		_background.anchoredPosition = new Vector3(_background.anchoredPosition.x, _heightDeltaHalf);
		_itemsPanel.localPosition = new Vector3(_itemsPanel.localPosition.x, _itemsVisibleVerticalPosition, _itemsPanel.localPosition.z);
	}

	public void CollapseMenu(bool animated = false)
	{
		Expanded = false;
		_alertsBadge.SetActive(_alertsCount > 0);
		UpdateReconAlert();
		_menuButtonImage.sprite = _menuButtonCollapsedSprite;
		if (animated)
		{
			AnimateMenuExpand(false);
			return;
		}
		// Cancels running tweens so their update and completion callbacks cannot resize or
		// reactivate the menu after this instant collapse.
		LeanTween.cancel(base.gameObject);
		// Reset so the next animated expand runs both stages from zero.
		_scaledPecent = 0f;
		_expandedPercent = 0f;
		_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _backgroundHiddenWidth);
		_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _backgroundHiddenHeight);
		_background.anchoredPosition = new Vector3(_background.anchoredPosition.x, 0f);
		_itemsPanel.localPosition = new Vector3(_itemsPanel.localPosition.x, _itemsHiddenVerticalPosition, _itemsPanel.localPosition.z);
		_itemsPanel.gameObject.SetActive(false);
		_background.gameObject.SetActive(false);
	}

	private void AnimateMenuExpand(bool expand)
	{
		// Only one stage chain may drive the rects; the new tweens pick up from the stored
		// percentages.
		LeanTween.cancel(base.gameObject);
		if (expand)
		{
			_itemsPanel.gameObject.SetActive(true);
			_background.gameObject.SetActive(true);
			// On expand, the panels turn on first, then the scale stage runs, and the expand stage
			// starts in its completion callback.
			AnimateButtonScale(true, delegate
			{
				AnimateExpand(true, null);
			});
		}
		else
		{
			// Reverse order: the panels are turned off only after both stages finish.
			AnimateExpand(false, delegate
			{
				AnimateButtonScale(false, delegate
				{
					_itemsPanel.gameObject.SetActive(false);
					_background.gameObject.SetActive(false);
				});
			});
		}
	}

	private void AnimateButtonScale(bool scaleUp, System.Action onComplete)
	{
		// Progress runs from the stored percent toward the target. The chosen curve reshapes it,
		// and LerpUnclamped lets curve values outside 0 to 1 overshoot the sizes.
		LeanTween.value(base.gameObject, _scaledPecent, scaleUp ? 1f : 0f, _backgroundScaleTime).setOnUpdate(delegate(float progress)
		{
			_scaledPecent = (scaleUp ? _backgroundScaleUpAnimationCurve.Evaluate(progress) : _backgroundScaleDownAnimationCurve.Evaluate(progress));
			_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.LerpUnclamped(_backgroundHiddenWidth, _backgroundVisibleWidth, _scaledPecent));
			_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.LerpUnclamped(_backgroundHiddenHeight, _backgroundHeightBeforeExpand, _scaledPecent));
			_background.anchoredPosition = new Vector3(_background.anchoredPosition.x, Mathf.LerpUnclamped(0f, _heightDeltaHalf, _scaledPecent));
		}).setOnComplete((System.Action)delegate
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	private void AnimateExpand(bool expand, System.Action onComplete)
	{
		LeanTween.value(base.gameObject, _expandedPercent, expand ? 1f : 0f, _expandTime).setOnUpdate(delegate(float progress)
		{
			_expandedPercent = (expand ? _expandAnimationCurve.Evaluate(progress) : _collapseAnimationCurve.Evaluate(progress));
			// The second stage changes only the height; the width was already set by the scale
			// stage.
			_background.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.LerpUnclamped(_backgroundHeightBeforeExpand, _backgroundVisibleHeight, _expandedPercent));
			_itemsPanel.localPosition = new Vector3(_itemsPanel.localPosition.x, Mathf.LerpUnclamped(_itemsHiddenVerticalPosition, _itemsVisibleVerticalPosition, _expandedPercent), _itemsPanel.localPosition.z);
		}).setOnComplete((System.Action)delegate
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	private void UpdateReconAlert()
	{
		_reconAlert.SetActive(!Expanded && _reconAlertActive);
	}

	public override void Show()
	{
		// Computed here, so an expand before the first Show would use an offset of 0.
		_heightDeltaHalf = (_backgroundHeightBeforeExpand - _backgroundHiddenHeight) * -0.5f;
		CollapseMenu();
		base.Show();
		// Each Show adds one handler, and Hide removes one.
		_menuButtonPresenter.Command().Clicked += OnMenuButtonClicked;
	}

	private void OnMenuButtonClicked(ViewPresenter button)
	{
		if (Expanded)
		{
			CollapseMenu(true);
		}
		else
		{
			ExpandMenu(true);
		}
	}

	public override void Hide()
	{
		// Collapses instantly so the menu is in its collapsed state when shown again.
		CollapseMenu();
		base.Hide();
		_menuButtonPresenter.Command().Clicked -= OnMenuButtonClicked;
	}
}
