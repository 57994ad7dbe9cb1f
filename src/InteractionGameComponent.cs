using UnityEngine;

/// <summary>
/// Interaction Component for Child Object of Game scene.
/// </summary>
public class InteractionGameComponent : MonoBehaviour, IHasIdentifier, IInteractable, IVisibility
{
	/// <summary>
    /// Id for game object
    /// </summary>
	[SerializeField] private string _interactionId;

	/// <summary>
	/// Object that has Input Handler Component Behaviour
	/// </summary>
	[SerializeField] private Collider[] _interactionItems;

	/// <summary>
	/// Item for Scene Interaction (not ui, but UIcamera reender this object)
	/// </summary>
	[SerializeField] private Renderer[] _visibleItems;

	/// <summary>
	/// "Start Input State
	/// </summary>
	[SerializeField] private bool _isInteractive = true;

	/// <summary>
	/// "Start Visible State
	/// </summary>
	[SerializeField] private bool _isVisible = true;

	/// <summary>
    /// Interactive property
    /// </summary>
    private readonly Property<bool, IInteractable> _isInteractiveProp;

    /// <summary>
    /// Interactive property
    /// </summary>
    public Property<bool, IInteractable> IsInteractive { get { return this._isInteractiveProp; } }

    /// <summary>
    /// Constructor default 
    /// </summary>
    public InteractionGameComponent()
    {
        // Created in the constructor, so IsInteractive exists before Awake and is never null.
        this._isInteractiveProp = new Property<bool, IInteractable>(this);
    }

	/// <summary>
	/// Disable\Enable Visible State for object
	/// </summary>
	public bool IsVisible
	{
		get { return _isVisible; }
		// Always pushes the value to the renderers, even when it is unchanged.
		set
		{
			_isVisible = value;
			OnSetVisible(value);
		}
	}

	/// <summary>
    /// Interactable Object
    /// </summary>
    public string Id
    {
        get { return _interactionId; }
    }

	/// <summary>
	/// Set other 3d or ui object
	/// </summary>
	private void OnSetInteractive(bool isInteractive)
	{
		for (var i = 0; i < _interactionItems.Length; i++)
		{
			if (null != _interactionItems[i])
			{
				_interactionItems[i].enabled = isInteractive;
			}
		}
	}

	private void OnSetVisible(bool isInteractive)
	{
		// Unlike the collider loop, every slot here must hold a renderer.
		for (var i = 0; i < _visibleItems.Length; i++)
		{
			_visibleItems[i].enabled = isInteractive;
		}
	}

	/// <summary>
    /// Awake Event Handler
    /// </summary>
    void Awake()
    {
        // Subscribing before the initial Set lets that Set drive the colliders. Registering
        // afterwards means an active disable state sees the start value.
        IsInteractive.ValueChanged += OnSetInteractive;
        IsInteractive.Set(_isInteractive, false);
        Game.Interaction.Register(this);
	    OnSetVisible(_isVisible);
    }
}
