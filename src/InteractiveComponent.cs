/*
 * Connects a scene object to global touch input and forwards gestures that hit this object or its
 * children to a controller. InitRaw stores the init data, builds the controller from the
 * serialized type, creates the IsInteractive property and registers with Game.Interaction.
 * IsInteractive switches the swipe and tap subscriptions on and off. IsInteractiveDoubleTap
 * switches the double-tap subscription alone. OnDestroy unregisters and drops all input handlers.
 */
using InputSystem;

public class InteractiveComponent : BehaviourPresenter, IHasIdentifier, IInteractable 
{
    #region Types, fields and properties

    public enum InteractionControllerType
    {
        None,
        Building,
        Billboard
    }

    private bool _isUITouchedOnTouchBegin;
    private IInteractionController _controller;
    [UnityEngine.SerializeField]
    private InteractionControllerType _interactionControllerType;
    public object InitData { get; protected set; }

    [UnityEngine.SerializeField]
    private string _id;

    public string Id
    {
        get
        {
            return _id;
        }
    }

	private Property<bool, IInteractable> _isInteractive;
	public  Property<bool, IInteractable> IsInteractive 
	{
		get { return _isInteractive; }
	}

    #endregion Types, fields and properties

    #region Initialization
    protected override void InitRaw(object obj)
    {
		// InitData is set before the controller is created, because controller Init, such as the
		// building controller's, reads it.
		InitData = obj;
        InitInternal();

		_isInteractive = new Property<bool, IInteractable>(this);
		// The change handler is attached before the value is set, so the handler that wires touch
		// input is in place for the first value.
		IsInteractive.ValueChanged += IsInteractive_ValueChanged;
		IsInteractive.Set(true, true);

        Game.Interaction.Register(this);
    }

    public void IsInteractiveDoubleTap(bool isInteractiveDoubleTap)
    {
        if (isInteractiveDoubleTap)
        {
            SubscribeDoubleTapEvents();
        }
        else
        {
            UnsubscribeDoubleTapEvents();
        }
    }

    private void IsInteractive_ValueChanged(bool isInteractive)
    {
        if (isInteractive)
        {
            SubscribeOnTouchEvents();
        }
        else
        {
            UnsubscribeOnTouchEvents();
        }
    }

    private void InitInternal()
    {
        _controller = InteractionControllersFactory.CreateControllerByType(_interactionControllerType);

        if (_controller != null)
        {
            _controller.Init(this);
        }
    }
    #region Subscriptions
    private void SubscribeOnTouchEvents()
    {
        // Unsubscribing first keeps repeated enables from adding duplicate handlers. Without a
        // controller, nothing is subscribed.
        UnsubscribeOnTouchEvents();
        if (_controller == null)
        {
            return;
        }

        InputManager.Instance.OnSwipeStart += Handle_OnSwipeStart;
        InputManager.Instance.OnSwipeEnd += Handle_OnSwipeEnd;
        InputManager.Instance.OnSimpleTap += Handle_OnSimpleTap;

        SubscribeDoubleTapEvents();
    }

    private void UnsubscribeOnTouchEvents()
    {
        // Handlers are removed only when the input manager exists.
        if (InputManager.Exists)
        {
            InputManager.Instance.OnSwipeStart -= Handle_OnSwipeStart;
            InputManager.Instance.OnSwipeEnd -= Handle_OnSwipeEnd;
            InputManager.Instance.OnSimpleTap -= Handle_OnSimpleTap;

            UnsubscribeDoubleTapEvents();
        }
    }


    private void SubscribeDoubleTapEvents()
    {
        UnsubscribeDoubleTapEvents();
        InputManager.Instance.OnDoubleTap += Handle_OnDoubleTap;
    }

    private void UnsubscribeDoubleTapEvents()
    {
        if (InputManager.Exists)
        {
            InputManager.Instance.OnDoubleTap -= Handle_OnDoubleTap;
        }
    }
    #endregion

    #endregion Initialization

    #region Touches handling

    private void Handle_OnSwipeStart(Gesture gesture)
    {
        if (gesture.UITouch)
        {
            return;
        }

        if (CheckTarget(gesture.Target))
        {
            OnInteractionStarted();
        }
    }

    private void Handle_OnSwipeEnd(Gesture gesture)
    {
        // Swipe end is forwarded without the UI or target checks, so every subscribed component's
        // controller gets it.
        OnInteractionEnded();
    }

    private void Handle_OnSimpleTap(Gesture gesture)
    {
        if (gesture.UITouch)
        {
            return;
        }

        if (CheckTarget(gesture.Target))
        {
            OnSimpleInteraction();
        }
    }

    private void Handle_OnDoubleTap(Gesture gesture)
    {
        if (gesture.UITouch)
        {
            return;
        }

        if (CheckTarget(gesture.Target))
        {
            OnQuickInteraction();
        }
    }

    #endregion Touches handling

    #region Interaction

    private void OnInteractionStarted()
    {
        if (_controller != null)
        {
            _controller.OnInteractionStarted();
        }
    }

    private void OnInteractionEnded()
    {
        if (_controller != null)
        {
            _controller.OnInteractionEnded();
        }
    }

    private void OnSimpleInteraction()
    {
        if (_controller != null)
        {
            _controller.OnSimpleInteraction();
        }
    }

    private void OnQuickInteraction()
    {
        if (_controller != null)
        {
            _controller.OnQuickInteraction();
        }
    }

    #endregion Interaction

    #region Utils

    /// <summary>
    /// True when the gesture hit this object or any of its descendants. A null target is false.
    /// </summary>
    private bool CheckTarget(UnityEngine.GameObject target)
    {
        return target != null && (target.Equals(gameObject) || target.transform.IsChildOf(transform));
    }

    #endregion Utils

    #region Uninitialization
    private void OnDestroy()
    {
		if (IsInteractive != null)
		{
			IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
		}

        // Runs whether or not initialization happened.
        Game.Interaction.UnRegister(this);

        UnsubscribeOnTouchEvents();
    }
    #endregion 
}
