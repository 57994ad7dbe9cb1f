/*
 * Seed-list slot showing one strain's icon, seed count and rarity badges, and serving as a drag
 * source. Awake wires the click and the DragObjectController. SetPlantStrain binds a PlantSeed and
 * follows its count, while RemovePlantStrain resets the slot to empty and disables dragging.
 * Selection and drag state go out on the global message bus as SelectRamovableObjectMessage.
 * Remove asks for confirmation before deleting all seeds of the strain from the user's planting
 * data. While OnTransformChangedEvent has listeners, Update reports how far ViewBounds moved since
 * the last report.
 */
using Core.Messaging;
using InputSystem;
using PlantsModels;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlantsBtnPresenter : UIButtonPresenter, IEventSystemHandler, ISelectHandler, IRemovableObject, IPlantStrainOwner, IAvatarOwner
{
	[SerializeField]
	protected Image _plantImage;

	[SerializeField]
	protected Text _labelSeedCount;

	[SerializeField]
	protected GameObject _avatar;

	[SerializeField]
	protected Image _avatarImage;

	[SerializeField]
	protected Sprite _originSprite;

	[SerializeField]
	protected Sprite _selectedSprite;

	/// <summary>
	/// Sprite captured in Awake and restored when the slot is emptied.
	/// </summary>
	private Sprite _defaultImage;

	private DragObjectController _dragController;

	private PlantSeed _seed;

	[SerializeField]
	private GameObject _rarityIcon;

	[SerializeField]
	private GameObject _specialIcon;

	public PlantStrain PlantStrain
	{
		get
		{
			// Null while the slot holds no seed.
			return (_seed != null) ? _seed.Strain : null;
		}
	}

	public bool IsSelected
	{
		get;
		private set;
	}

	public event Action<Vector3> OnTransformChangedEvent;

	public void SetSelected(bool value)
	{
		// The bus message is posted only on an actual change, but the sprite and sound are applied
		// every call, so selecting an already selected slot still plays the sound.
		if (value != IsSelected)
		{
			SetSelectedForRemove(value);
		}
		IsSelected = value;
		GetComponent<Image>().sprite = ((!value) ? _originSprite : _selectedSprite);
		if (value)
		{
			MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("SelectedWeed", false, 0f);
		}
	}

	private void Awake()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClicked);
		_dragController = GetComponent<DragObjectController>();
		// Registered as avatar owner even before any seed is set; RemovePlantStrain clears this
		// again.
		_dragController.SetAvatarOwner(this, true);
		_dragController.ObjectOwner = this;
		_defaultImage = _plantImage.sprite;
	}

	public void SetAvatar(GameObject avatar)
	{
		_avatar = avatar;
		_avatarImage = avatar.GetComponent<Image>();
	}

	public void OnSelect(BaseEventData eventData)
	{
		OnSelected();
	}

	/// <summary>
	/// Relies on Awake having fetched _dragController.
	/// </summary>
	private void OnEnable()
	{
		_dragController.IsDragging.ValueChanged += DragObjectController_IsDraggingChanged;
	}

	private void OnDisable()
	{
		// Hide the avatar image so a dragged avatar does not stay visible on a disabled slot.
		SetAvatarImageActivity(false);
		_dragController.IsDragging.ValueChanged -= DragObjectController_IsDraggingChanged;
	}

	public void RemovePlantStrain()
	{
		if (_seed != null)
		{
			_seed.Count.Changed -= UpdateCountLabel;
		}
		_seed = null;
		if (_plantImage != null)
		{
			// The sprite is reset only once Awake has assigned _button.
			if (_button != null)
			{
				_plantImage.sprite = _defaultImage;
			}
			_plantImage.enabled = false;
		}
		SetAvatarImageActivity(false);
		if ((bool)_dragController)
		{
			_dragController.SetAvatarOwner(null, false);
			_dragController.ObjectOwner = null;
			_dragController.enabled = false;
		}
		if ((bool)_labelSeedCount)
		{
			_labelSeedCount.transform.parent.gameObject.SetActive(false);
		}
		_specialIcon.SetActive(false);
		_rarityIcon.SetActive(false);
		// If the slot was selected, this posts a deselect message.
		SetSelected(false);
	}

	public void SetPlantStrain(PlantSeed seed)
	{
		// Detach from the old seed so its count changes stop updating this label.
		if (_seed != null)
		{
			_seed.Count.Changed -= UpdateCountLabel;
		}
		_seed = seed;
		if (_seed == null)
		{
			RemovePlantStrain();
			return;
		}
		_seed.Count.Changed += UpdateCountLabel;
		_button.interactable = true;
		_specialIcon.SetActive(_seed.Strain.Rarity == GameConstants.Rarity.Special);
		_rarityIcon.SetActive(_seed.Strain.Rarity == GameConstants.Rarity.Rare);
		// Re-fetch and re-enable dragging, since RemovePlantStrain cleared the owner and disabled
		// the controller.
		_dragController = GetComponent<DragObjectController>();
		_dragController.SetAvatarOwner(this, true);
		_dragController.ObjectOwner = this;
		_dragController.enabled = true;
		if (_plantImage != null)
		{
			_plantImage.enabled = true;
			_plantImage.sprite = PlantStrain.GetStrainIcon();
		}
		UpdateCountLabel();
	}

	private void UpdateCountLabel()
	{
		if ((bool)_labelSeedCount)
		{
			// A count of zero hides the label's parent container; a count of 3 shows "x3".
			_labelSeedCount.transform.parent.gameObject.SetActive(_seed.Count.Value > 0);
			if (_seed.Count.Value > 0)
			{
				_labelSeedCount.text = "x" + _seed.Count.Value;
			}
		}
	}

	public GameObject GetAvatar()
	{
		if (_avatar != null && _avatarImage != null)
		{
			_avatar.SetActive(true);
			_avatarImage.enabled = true;
			// The avatar mirrors the icon currently shown.
			_avatarImage.sprite = _plantImage.sprite;
		}
		return _avatar;
	}

	public Rect GetViewRect()
	{
		// Converts ViewBounds to a screen rect: a 100x100 rect with scaleFactor 1.5 becomes
		// 150x150, centred on the projected position.
		Vector3 position = MonoSingleton<InputManager>.Instance.UICamera.WorldToScreenPoint(ViewBounds.position);
		Canvas mainCanvas = CanvasFinder.GetMainCanvas();
		Rect rect = ViewBounds.rect;
		rect.size *= mainCanvas.scaleFactor;
		rect.center = new Vector2(position.x, position.y);
		return rect;
	}

	public void OnAvatarReturned()
	{
		if (_avatar != null && _avatarImage != null)
		{
			_avatarImage.enabled = false;
			_avatar.SetActive(false);
		}
	}

	public void Remove()
	{
		string title = "Alert";
		string message = "If you delete the strain you won't be able to plant this type of marijuana. Proceed?";
		// OnAvatarReturned hides the dragged avatar, and OnRemovePlantStrain deletes the seeds.
		new AlertWindowController(MonoSingleton<WindowsPool>.Instance).ShowAlert(title, message, OnAvatarReturned, OnRemovePlantStrain, BaseAlertController.AlertType.BtnDelNo, -1);
	}

	public void SetSelectedForRemove(bool selected)
	{
		((IMessageBusPoster)Messaging.GlobalMessageBus).Post(this, new SelectRamovableObjectMessage(this, selected));
	}

	private void DragObjectController_IsDraggingChanged(bool dragging)
	{
		// While dragging, the slot is reported as selected; when dragging ends, the real
		// IsSelected is reported.
		SetSelectedForRemove((!dragging) ? IsSelected : dragging);
	}

	private void OnRemovePlantStrain()
	{
		// Looks the seed up by strain name and removes its whole current count.
		PlantSeed seed = Game.Controller.User.Planting.GetSeed(PlantStrain.StrainName);
		if (seed != null)
		{
			Game.Controller.User.Planting.RemoveSeed(seed.Strain, seed.Count.Value);
		}
	}

	private Vector3 _previousPos = default(Vector3);

	private void Update()
	{
		// Resetting hasChanged makes each movement report once; _previousPos starts at zero, so
		// the first delta equals the absolute position.
		if (this.OnTransformChangedEvent != null && base.ViewBounds.hasChanged)
		{
			base.ViewBounds.hasChanged = false;
			Vector3 obj = base.ViewBounds.position - this._previousPos;
			this.OnTransformChangedEvent(obj);
			this._previousPos = base.ViewBounds.position;
		}
	}

	private void SetAvatarImageActivity(bool state)
	{
		if (_avatarImage != null)
		{
			_avatarImage.enabled = state;
		}
	}
}
