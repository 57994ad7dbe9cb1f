/*
 * Floating single-button panel that positions itself beside a UI slot and reacts to the button's
 * click. Init finds the RectTransform and button if they are not assigned, then subscribes to the
 * click. Subclasses place the panel with AttachToRectTransform and override OnButtonClicked to
 * raise their own event. Hide clears the link to the slot.
 */
using UnityEngine;

public class BaseUseRemovePanelPresenter : UIDataViewPresenter
{
	[SerializeField] protected UIButtonPresenter _button;
	[SerializeField] protected RectTransform _rectTransform;
	[SerializeField] private Vector2 _anchoredPositionDelta2D = new Vector2(0, -20);
	[SerializeField] private Vector3 _anchoredPositionDelta = new Vector2(0,-0.5f);

	protected RectTransform _linkedSlotRectTransform = null;
	protected bool _isInitialized = false;

	public override void Init()
	{
		base.Init();
		// The flag stops repeated Init calls from subscribing OnButtonClicked twice, but base.Init
		// still runs on every call.
		if (_isInitialized)
			return;

		if (_rectTransform == null)
			_rectTransform = gameObject.GetComponent<RectTransform>();
		if (_button == null)
			_button = gameObject.GetComponentInChildren<UIButtonPresenter>();

		_button.Command().Clicked += OnButtonClicked;

		_isInitialized = true;
	}

	public override void Hide()
	{
		base.Hide();
		_linkedSlotRectTransform = null;
	}

	public virtual void AttachToRectTransform(RectTransform rectTransform, bool useWorldSpace = false)
	{
		_linkedSlotRectTransform = rectTransform;
		// World-space mode moves the panel by world position plus the 3D offset. Otherwise it adds
		// the 2D anchored offset and moves the panel last among its siblings so it draws above
		// them.
		if (useWorldSpace)
		{
			_rectTransform.position = _linkedSlotRectTransform.position + _anchoredPositionDelta;
		}
		else
		{
			_rectTransform.anchoredPosition = _linkedSlotRectTransform.anchoredPosition + _anchoredPositionDelta2D;
			_rectTransform.SetAsLastSibling();
		}
	}

	protected virtual void OnButtonClicked(ViewPresenter button)
	{
	}
}
