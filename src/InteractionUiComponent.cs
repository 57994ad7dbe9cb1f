using Core.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Interaction Component for UI
/// </summary>
public class InteractionUiComponent : MonoBehaviour, IHasIdentifier, IInteractable, IVisibility
{
	[SerializeField] private string _interactionId;

	/// <summary>
	/// Indicates that the object is registered as a resource
	/// </summary>
	[SerializeField] bool _registerResource;

	/// <summary>
	/// Images for Disable\Enable
	/// </summary>
	[SerializeField] private Image[] _interactionItems;

	/// <summary>
	/// Behaviour for Disable\Enable (Button, BoxCollider and etc)
	/// </summary>
	[SerializeField] private MonoBehaviour[] _interactionComponents;

	/// <summary>
    /// Interactive property
    /// </summary>
    private readonly Property<bool, IInteractable> _isInteractiveProp;

	/// <summary>
	/// Default input state for component
	/// </summary>
	[SerializeField] bool _isInteractive = true;

	/// <summary>
	/// Default Visible State for component
	/// </summary>
	[SerializeField] bool _isVisible = true;

	/// <summary>
	/// Indicate that main interaction component should be registered
	/// </summary>
	[SerializeField]
	private bool _isRegisterInteractive = true;

	/// <summary>
    /// Constructor default 
    /// </summary>
    public InteractionUiComponent()
    {
        this._isInteractiveProp = new Property<bool, IInteractable>(this);
    }

    /// <summary>
    /// Interactive Behaviuor
    /// </summary>
    public string Id
    {
        get
        {
            return _interactionId;
        }
		// An equal id does nothing. Otherwise the component is re-registered so Interaction
		// matches it under the new id, even when _isRegisterInteractive is off.
		set
		{
			if (value == _interactionId) return;
			Game.Interaction.UnRegister(this);
			_interactionId = value;
			Game.Interaction.Register(this);
		}
    }

	/// <summary>
	/// Interactive property
	/// </summary>
	public Property<bool, IInteractable> IsInteractive { get { return this._isInteractiveProp; } }

	/// <summary>
	/// Disable\Enable Visible State for object
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			// Equal values are ignored, unlike the setter on InteractionGameComponent.
			if (_isVisible == value)
				return;

			_isVisible = value;
			SetVisible(_isVisible);
		}
	}

	/// <summary>
	/// Registers the object as a resource
	/// </summary>
	public bool IsRegister
	{
		get
		{
			return _registerResource;
		}
		set
		{
			// Both true and false call SetRegister, which creates and registers a resource either
			// way.
			_registerResource = value;
			SetRegister();
		}
	}

	/// <summary>
	/// Set Images that will be Visible
	/// </summary>
	public void SetInteractionItems(Image[] items)
	{
		// Replaces the images without reapplying raycast or visibility. That happens on the next
		// interactive or visible change.
		_interactionItems = items;
	}

	/// <summary>
	/// Set other 3d or ui object +
	/// </summary>
	private void SetInteractive(bool isInteractive)
	{
		// Stores the state so the serialized field follows the last applied value.
		_isInteractive = isInteractive;
		if (this._interactionComponents != null)
		{
			for (var i = 0; i < _interactionComponents.Length; i++)
			{
				if (null != _interactionComponents[i])
				{
					_interactionComponents[i].enabled = isInteractive;
				}
			}
		}

		if (this._interactionItems != null)
		{
			// Unlike component slots, every image slot must be non-null.
			for (var i = 0; i < _interactionItems.Length; i++)
			{
				_interactionItems[i].raycastTarget = isInteractive;
			}
		}
	}

	private void SetVisible(bool visible)
	{
		if (_interactionItems == null)
			return;

		_isVisible = visible;
		for (var i = 0; i < _interactionItems.Length; i++)
		{
			_interactionItems[i].enabled = visible;
		}
	}

	/// <summary>
    /// Awake Event Handler
    /// </summary>
    void Awake()
    {
		// Subscribing first lets the initial Set apply _isInteractive to the components and
		// images.
		IsInteractive.ValueChanged += SetInteractive;
		IsInteractive.Set(_isInteractive, true);

		// When this is off, the component stays outside Interaction and ignores its disable state,
		// unless Id is assigned later.
		if (_isRegisterInteractive)
			Game.Interaction.Register(this);

		SetVisible(_isVisible);
		if (_registerResource)
			SetRegister();
    }

	/// <summary>
	/// Register Interactive Object
	/// </summary>
	void SetRegister()
	{
		// The resource is created under the interaction id. A null result is not registered.
		var resource = RUObject.CreateNoDestroy(_interactionId, transform);
		if (resource != null)
		{
			MonoSingleton<AppResources>.Instance.ResourceManager.Register(resource);
		}
	}
}
