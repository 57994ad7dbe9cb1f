/*
 * Drives one slot of the linking grid, which either shows a building bound to a LinkUiData or
 * stays an empty placeholder. The linked label follows the data's IsLinked property through an
 * event subscription. Clicking the slot sets its own selection flag, and that flag swaps the
 * background sprite. The window also subscribes to the slot's click and, for the first slot, to
 * OnTransformChangedEvent, which Update raises with the position change whenever the view moves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WarehouseLinkingItemPresenter : ViewPresenter
{
	[SerializeField]
	private UIButtonPresenter _selectButton;

    [SerializeField] 
    private Image _buildingIcon;

	[SerializeField]
	private Sprite _originSprite;
    
	[SerializeField]
	private Sprite _selectedSprite;

    [SerializeField]
    private UILabelPresenter _linkedLabel;
	
	/// <summary>
	/// Created in Awake, so selection calls need Awake to have run.
	/// </summary>
	private Property<bool, WarehouseLinkingItemPresenter> _isSelected;

	private LinkUiData _linkUiData;
	
	public event Action<Vector3> OnTransformChangedEvent;
	
	public Image BuildingIcon { get { return _buildingIcon; } }
	
	public IReadOnlyProperty<bool, WarehouseLinkingItemPresenter> IsSelected { get { return _isSelected; } } 
	
	public LinkUiData LinkUiData { get { return _linkUiData; } }
	
	public void Init(
		LinkUiData linkingData, 
		LinkingWindowHelper helper,
		int index,
		LinkingBuildingType type) 
	{
		_linkUiData = linkingData;
		ShowNotEmptyData();

		if (linkingData.BuildingIcon != null) 
		{
			_buildingIcon.sprite = linkingData.BuildingIcon;
		}

		// Removing the handler before adding it keeps a single subscription when Init runs again
		// with the same data.
		_linkUiData.IsLinked.ValueChanged -= UpdateLinkDataUi;
		_linkUiData.IsLinked.ValueChanged += UpdateLinkDataUi;
		
		// Applies the present state at once; the subscription alone only reacts to later changes.
		UpdateLinkDataUi(_linkUiData.IsLinked.Value);

		// Uses the same unsubscribe-then-subscribe pattern for the click handler, which
		// HideNotEmptyData may have removed.
		UnsubscribeButton();
		SubscribeButton();
	}
	
	/// <summary>
	/// Turns the slot into a placeholder: the button is disabled, the icon and label are hidden,
	/// and the data binding is dropped so that link changes no longer toggle the label. helper and
	/// index are not used here.
	/// </summary>
	public void InitEmpty(LinkingWindowHelper helper, int index) 
	{
		HideNotEmptyData();

		if (_linkUiData != null) 
		{
			_linkUiData.IsLinked.ValueChanged -= UpdateLinkDataUi;
			_linkUiData = null;
		}
	}
	
	public void SetSelected(bool value) 
	{
		_isSelected.Set(value, true);
	}

	public void SubscribeOnElementSelect(UIButtonCommand.OnClickedHandler handler) 
	{
		_selectButton.Command().Clicked += handler;
	}

	/// <summary>
	/// Also detaches from the current data's link state, so a slot the window removes stops
	/// reacting to it.
	/// </summary>
	public void UnsubscribeOnElementSelect(UIButtonCommand.OnClickedHandler handler) 
	{
		_selectButton.Command().Clicked -= handler;

		if (_linkUiData != null) 
		{
			_linkUiData.IsLinked.ValueChanged -= UpdateLinkDataUi;
		}
	}
	
	private void Awake() 
	{
		_isSelected = new Property<bool, WarehouseLinkingItemPresenter>(this, false);
		_isSelected.ValueChanged += IsSelected_ValueChanged;
	}

	private void IsSelected_ValueChanged(bool value) 
	{
		GetComponent<Image>().sprite = value ? _selectedSprite : _originSprite;
	}
	
	private void UpdateLinkDataUi(bool value) 
	{
		if (_linkedLabel != null) 
		{
			_linkedLabel.gameObject.SetActive(value);
		}
	}
	
	private void OnSelectButtonHandler(ViewPresenter button) 
	{
		_isSelected.Set(true, true);
	}
	
	private void SubscribeButton() 
	{
		_selectButton.Command().Clicked += OnSelectButtonHandler;
	}

	private void UnsubscribeButton() 
	{
		_selectButton.Command().Clicked -= OnSelectButtonHandler;
	}

	private void HideNotEmptyData() 
	{
        UnsubscribeButton();

		_selectButton.enabled = false;
        _buildingIcon.gameObject.SetActive(false);
        _linkedLabel.Hide();
	}

	private void ShowNotEmptyData() 
	{
		_selectButton.enabled = true;
        _buildingIcon.gameObject.SetActive(true);
	}

	private Vector3 _previousPos;
	/// <summary>
	/// Reports movement only while someone listens. _previousPos starts at the zero vector, so the
	/// first delta equals the full position; the window ignores such jumps through its _maxDelta.
	/// </summary>
	private void Update() 
	{
		if (OnTransformChangedEvent != null) 
		{
			if (ViewBounds.hasChanged) 
			{
				// Clearing the flag here means the next report covers only movement after this
				// frame.
				ViewBounds.hasChanged = false;

				var delta = ViewBounds.position - _previousPos;

				OnTransformChangedEvent(delta);

				_previousPos = ViewBounds.position;
			}
		}
	}
}
