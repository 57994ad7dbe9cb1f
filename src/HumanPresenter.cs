/*
 * Unity view of one human, linked by Init to its IHuman model. Init binds the model's selection,
 * suit, enabled state, position and post to highlighting, avatar rendering, the GameObject's
 * active state, the transform position and the drag rules. Taps are listened to only while
 * IsInteractive is true; it follows the game's interactive flag on enable and turns false on
 * disable. Avatar sprites come from HumanAvatarSpriteFactory, and suit changes are rendered one
 * frame later. Members that read the model or cached components expect Init to have run.
 */
using GameRolesBehaviourSystem;
using InputSystem;
using NotificationScripts;
using PathfindingSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class HumanPresenter : MonoBehaviour, IControllable, IHasIdentifier, IInteractable
{
	/// <summary>
	/// Set only by SetDisabled; once true, HandleOnSimpleTap ignores every tap.
	/// </summary>
	private bool _isDisabled;

	/// <summary>
	/// Pending deferred avatar render, kept so a newer suit change can stop it.
	/// </summary>
	private IEnumerator _postponedAvatarUpdate;

	/// <summary>
	/// Avatar in the original suit; rendered only for celebrities and null for everyone else.
	/// </summary>
	private Sprite _initialFullsizeAvatar;

	private AvatarComponent _fullsizeAvatarComp;

	public readonly HumanUtilities.OrientationProperty Orientation = new HumanUtilities.OrientationProperty();

	private IHighlightComponent _highlightComp;

	private IHuman _human;

	public readonly Property<WaypointController> Waypoint = new Property<WaypointController>();

	private HumanAnimationComponent _animationComponent;

	private HumanBehaviourComponent _behaviourComponent;

	private HumanMovementComponent _humanMovementComponent;

	private GameObject _gameObject;

	private DragObjectController _dragController;

	private readonly Property<bool, IInteractable> _isInteractive;

	protected ObjectNotificationManager _innerNotificationManager;

	public event Action<HumanPresenter, int> OnHumanStartMovingEvent;

	public event Action<HumanCharacteristic.Post> OnPostUpdatedEvent;

	public event Action<HumanPresenter> FullSizeAvatarChanged;

	object IControllable.Controller => Controller;

	public IHuman Controller => _human;

	public string Name => base.name;

	public string DisplayName => _human.DisplayName;

	public HumanAnimationComponent AnimationComponent => _animationComponent;

	public HumanBehaviourComponent BehaviourComponent => _behaviourComponent;

	public HumanMovementComponent HumanMovementComponent => _humanMovementComponent;

	public Sprite FullSizeAvatarSprite
	{
		get
		{
			// Renders the avatar on first read; if the human has no skeleton data, the render
			// yields null and so does this getter.
			if (_fullsizeAvatarComp.AvatarSprite == null)
			{
				UpdateFullSizeAvatar();
			}
			return _fullsizeAvatarComp.AvatarSprite;
		}
	}

	public Sprite FullSizeInitialAvatarSprite => _initialFullsizeAvatar;

	private GameObject CahsGameObject
	{
		get
		{
			if (_gameObject == null)
			{
				_gameObject = base.gameObject;
			}
			return _gameObject;
		}
	}

	/// <summary>
	/// True for staff and crew unless the human is a radio DJ; UpdatedPost passes it to
	/// SetDraggable on each post change.
	/// </summary>
	public bool IsDraggable => (Controller.Post.Value == HumanCharacteristic.Post.Staff || Controller.Post.Value == HumanCharacteristic.Post.Crew) && Controller.Type.Recognition != HumanCharacteristic.Recognition.RadioDJ;

	public DragObjectController DragController => _dragController;

	public IReadOnlyProperty<bool> IsDragging => _dragController.IsDragging;

	public string Id => Name;

	public Property<bool, IInteractable> IsInteractive => _isInteractive;

	public ObjectNotificationManager InnerNotificationManager
	{
		get
		{
			if (_innerNotificationManager == null)
			{
				_innerNotificationManager = new ObjectNotificationManager();
			}
			return _innerNotificationManager;
		}
	}

	private HumanPresenter()
	{
		_isInteractive = new Property<bool, IInteractable>(this);
	}

	public void Init(IHuman human, HumanAssetUpdater assetUpdater)
	{
		_human = human;
		// The asset updater is optional; when given, it runs before the avatar and skin are set
		// up.
		if (assetUpdater != null)
		{
			assetUpdater.UpdateHumanRenderer(this);
		}
		SetAvatar();
		SetSkin();
		_highlightComp = CahsGameObject.GetComponentInChildren<IHighlightComponent>();
		_human.IsSelected.Bind(UpdateHighlighting);
		_human.Suit.Changed += OnSuitChanged;
		// Each city look change checks whether a human waiting to be destroyed has left the camera
		// view.
		Game.Controller.City.Look.Changed += CheckForDestroy;
		_human.Enabled.Bind(OnEnabledChanged);
		_human.Position.Bind(position => transform.position = position);
		_human.Post.Bind(UpdatedPost);
		IsInteractive.ValueChanged += IsInteractive_ValueChanged;
		// The handler is attached on the line above, so this first assignment already subscribes
		// or unsubscribes taps when the value changes.
		IsInteractive.Set(Game.Controller.IsInteractive, false);
		Game.Interaction.Register(this);
		_animationComponent = CahsGameObject.GetComponent<HumanAnimationComponent>();
		_behaviourComponent = GetComponent<HumanBehaviourComponent>();
		_humanMovementComponent = GetComponent<HumanMovementComponent>();
		_dragController = GetComponentInChildren<DragObjectController>();
		CahsGameObject.InitPresentersStrict(this);
		CahsGameObject.InitPresenters(Controller);
		// The waypoint is recomputed on each later post change and once now for the current post.
		_human.Post.ValueChanged += UpdatedNearestWaypoint;
		UpdatedNearestWaypoint(_human.Post.Value);
		Controller.Enabled.ValueChanged += OnEnableChanged;
		// Celebrities get both avatars rendered here: one in the current suit and one in the
		// original suit.
		GenerateCelebrityAvatar();
	}

	private void OnEnableChanged(bool value)
	{
		// On disable, closes a character info window showing this human, or failing that a recon
		// window showing it; at most one window closes per call.
		if (!value)
		{
			CharacterInfoWindowController windowControllerByType = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CharacterInfoWindow) as CharacterInfoWindowController;
			if (windowControllerByType != null && windowControllerByType.isHumansEquals(_human))
			{
				MonoSingleton<WindowsPool>.Instance.HideWindow(windowControllerByType);
				return;
			}
			ReconWindowController reconWindowController = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ReconWindow) as ReconWindowController;
			if (reconWindowController != null && reconWindowController.IsHumanEqual(_human))
			{
				MonoSingleton<WindowsPool>.Instance.HideWindow(reconWindowController);
			}
		}
	}

	private void OnDestroy()
	{
		// Each step is guarded so teardown still works when the game is not initialized, the city
		// is gone, or Init never set the model.
		if (Game.Initialized.Value)
		{
			Game.Interaction.UnRegister(this);
		}
		if (Game.Controller != null && Game.Controller.City != null)
		{
			Game.Controller.City.Look.Changed -= CheckForDestroy;
		}
		if (_human != null)
		{
			_human.IsSelected.Detach(UpdateHighlighting);
			_human.Post.Detach(UpdatedPost);
			_human.Suit.Changed -= OnSuitChanged;
			_human.Enabled.ValueChanged -= OnEnableChanged;
		}
		IsInteractive.ValueChanged -= IsInteractive_ValueChanged;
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

	public void SetDraggable(bool isDraggable)
	{
		DragObjectController componentInChildren = GetComponentInChildren<DragObjectController>();
		if (componentInChildren != null)
		{
			// Enabling always applies, but disabling applies here only to humans with no post, so
			// other posts keep their state when isDraggable is false.
			if (isDraggable || _human.Post.Value == HumanCharacteristic.Post.None)
			{
				componentInChildren.enabled = isDraggable;
			}
			// Undraggable posts and radio DJs are forced off whatever was passed; e.g. a patient
			// with isDraggable true is enabled above and disabled here.
			if (!CanHumanDragged(_human.Post.Value) || Controller.Type.Recognition == HumanCharacteristic.Recognition.RadioDJ)
			{
				componentInChildren.enabled = false;
			}
			// Turning dragging off also cancels a drag of this human that is under way.
			if (!isDraggable && MonoSingleton<DragAndDropManager>.Instance.CurrentDragObject == componentInChildren)
			{
				MonoSingleton<DragAndDropManager>.Instance.CancelDraggingCurrentObject();
			}
		}
	}

	public void OnHumanStartMoving(int waypointID)
	{
		if (this.OnHumanStartMovingEvent != null)
		{
			this.OnHumanStartMovingEvent(this, waypointID);
		}
	}

	public void SetBuyingState()
	{
		_human.SetState(GameConstants.Human.States.Buy);
	}

	public UIData GetDataForUI(WindowType type)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		// Only the character info window gets this presenter, under CharacterKey; other window
		// types get an empty dictionary.
		if (type == WindowType.CharacterInfoWindow)
		{
			dictionary.Add("CharacterKey", this);
		}
		return new UIData(dictionary);
	}

	private void OnEnable()
	{
		// Skipped while no game controller exists; otherwise interactivity follows the game's
		// flag.
		if (Game.Controller != null)
		{
			IsInteractive.Set(Game.Controller.IsInteractive, false);
		}
	}

	private void OnDisable()
	{
		IsInteractive.Set(false, false);
	}

	private void SubscribeOnTouchEvents()
	{
		// Removing first keeps the handler from being added twice when this runs repeatedly.
		UnsubscribeOnTouchEvents();
		MonoSingleton<InputManager>.Instance.OnSimpleTap += HandleOnSimpleTap;
	}

	private void UnsubscribeOnTouchEvents()
	{
		// The input manager may already be gone, so its Instance is read only when it exists.
		if (MonoSingleton<InputManager>.Exists)
		{
			MonoSingleton<InputManager>.Instance.OnSimpleTap -= HandleOnSimpleTap;
		}
	}

	private void OnEnabledChanged(bool enable)
	{
		// The model's enabled state drives the GameObject's active state, which in turn triggers
		// OnEnable or OnDisable and the tap subscription.
		CahsGameObject.SetActive(enable);
	}

	private void SetAvatar()
	{
		_fullsizeAvatarComp = CahsGameObject.GetComponent<AvatarComponent>();
		_fullsizeAvatarComp.Init();
		DragObjectController componentInChildren = CahsGameObject.GetComponentInChildren<DragObjectController>();
		// A drag controller, when present, gets this presenter and the avatar component, plus the
		// vision test if one exists.
		if (!(componentInChildren == null))
		{
			componentInChildren.ObjectOwner = this;
			componentInChildren.SetAvatarOwner(_fullsizeAvatarComp, false);
			CameraVisionTest component = CahsGameObject.GetComponent<CameraVisionTest>();
			if (component != null)
			{
				componentInChildren.VisionTest = component;
			}
		}
	}

	private void CheckForDestroy()
	{
		// Only humans flagged WaitDestroy and outside the camera view are given the destroy
		// behaviour.
		if (Controller.WaitDestroy.Value && !Game.Controller.Camera.IsInView(Controller.Position.Value))
		{
			BehaviourComponent.SetBehaviour(new DestroyHumanBehaviour(this));
		}
	}

	private void SetSkin()
	{
		SkeletonAnimation componentInChildren = GetComponentInChildren<SkeletonAnimation>();
		if (componentInChildren != null)
		{
			// Both the initial skin name and the live skeleton take the model's skin;
			// HumanRendererHelper copies initialSkinName when rendering avatars.
			componentInChildren.initialSkinName = _human.Type.View.skin;
			componentInChildren.skeleton.SetSkin(_human.Type.View.skin);
			componentInChildren.Reset();
		}
	}

	private void HandleOnSimpleTap(Gesture gesture)
	{
		// Taps on UI, or after SetDisabled, are ignored, so they neither select nor deselect.
		if (gesture.UITouch || _isDisabled)
		{
			return;
		}
		GameObject target = gesture.Target;
		// A tap on this object or a child selects the human and posts HumanWasTappedNotification;
		// any other tap, including one with no target, deselects it.
		if (target != null && (target.Equals(CahsGameObject) || target.transform.IsChildOf(base.transform)))
		{
			Game.Controller.HideHintArrow();
			Controller.Select(true);
			Notification notification = new Notification(this);
			NotificationCenter.Instance.PostNotification("HumanWasTappedNotification", notification);
		}
		else
		{
			Controller.Select(false);
		}
	}

	private void OnSuitChanged()
	{
		// Each suit change restarts the deferred render, so several changes in one frame give one
		// render with the latest suit.
		if (_postponedAvatarUpdate != null)
		{
			StopCoroutine(_postponedAvatarUpdate);
		}
		_postponedAvatarUpdate = PostponedAvatarUpdate();
		StartCoroutine(_postponedAvatarUpdate);
	}

	private IEnumerator PostponedAvatarUpdate()
	{
		yield return null;
		UpdateFullSizeAvatar(cache: true);
		_postponedAvatarUpdate = null;
	}

	private void UpdateFullSizeAvatar(bool cache = false)
	{
		// A null render keeps the old sprite and raises no FullSizeAvatarChanged.
		if (!(_fullsizeAvatarComp == null))
		{
			Sprite sprite = GenerateAvatar(cache, _human.Suit.Value);
			if (!(sprite == null))
			{
				_fullsizeAvatarComp.AvatarSprite = sprite;
				if (this.FullSizeAvatarChanged != null)
				{
					this.FullSizeAvatarChanged(this);
				}
			}
		}
	}

	private void GenerateCelebrityAvatar()
	{
		bool isCelebrity = _human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity;
		if (isCelebrity)
		{
			UpdateFullSizeAvatar(cache: true);
			// A null suit makes the factory use the original suit.
			_initialFullsizeAvatar = GenerateAvatar(cache: true, suitName: null);
		}
	}

	private Sprite GenerateAvatar(bool cache, string suitName)
	{
		SkeletonAnimation componentInChildren = GetComponentInChildren<SkeletonAnimation>();
		// Without skeleton data there is nothing to render, so null is returned.
		if (componentInChildren != null && componentInChildren.skeletonDataAsset != null)
		{
			return HumanAvatarSpriteFactory.FetchRenderedSprite(this, cache, suitName);
		}
		return null;
	}

	public void UpdateHighlightingForce()
	{
		// Reapplies the highlight only for a selected human.
		if (Controller.IsSelected.Value)
		{
			UpdateHighlighting(isHighlighted: true);
		}
	}

	private void UpdateHighlighting(bool isHighlighted)
	{
		if (_highlightComp != null)
		{
			if (isHighlighted)
			{
				_highlightComp.Highlight();
			}
			else
			{
				_highlightComp.DeHighlight();
			}
		}
	}

	private void UpdatedNearestWaypoint(HumanCharacteristic.Post post)
	{
		// Crew take their nearest waypoint at once; recon and police instead wait for the standby
		// point event of the nearest waypoint, found with false and true respectively.
		if (post == HumanCharacteristic.Post.Crew)
		{
			Waypoint nearestWaypoint = Game.Controller.RouteBalancer.GetNearestWaypoint(this);
			if (nearestWaypoint != null)
			{
				Waypoint.Set(nearestWaypoint.WaypointController, true);
			}
		}
		else if (post == HumanCharacteristic.Post.Recon)
		{
			Waypoint nearestWaypointForPosition = Game.Controller.RouteBalancer.GetNearestWaypointForPosition(base.transform.position, false);
			if (nearestWaypointForPosition != null)
			{
				nearestWaypointForPosition.OnStandbyPointInitred += Waypoint_OnStandbyPointInitred;
			}
		}
		else if (post == HumanCharacteristic.Post.Policeman)
		{
			Waypoint nearestWaypointForPosition2 = Game.Controller.RouteBalancer.GetNearestWaypointForPosition(base.transform.position, true);
			if (nearestWaypointForPosition2 != null)
			{
				nearestWaypointForPosition2.OnStandbyPointInitred += Waypoint_OnStandbyPointInitred;
			}
		}
	}

	private void Waypoint_OnStandbyPointInitred(StandbyPoint point, Waypoint sender)
	{
		// Unsubscribes first so each subscription is handled once.
		sender.OnStandbyPointInitred -= Waypoint_OnStandbyPointInitred;
		if (sender != null)
		{
			point.SetHumanOrientation(this);
		}
	}

	private void UpdatedPost(HumanCharacteristic.Post post)
	{
		// Listeners hear the new post before the drag rules are reapplied for it.
		if (this.OnPostUpdatedEvent != null)
		{
			this.OnPostUpdatedEvent(post);
		}
		SetDraggable(IsDraggable);
	}

	private bool CanHumanDragged(HumanCharacteristic.Post post)
	{
		switch (post)
		{
		case HumanCharacteristic.Post.Recon:
		case HumanCharacteristic.Post.Policeman:
		case HumanCharacteristic.Post.GangMember:
		case HumanCharacteristic.Post.Patient:
		case HumanCharacteristic.Post.Prisoner:
			return false;
		default:
			return true;
		}
	}

	public void SetDisabled()
	{
		_isDisabled = true;
	}
}
