/*
 * Builds, wires and tears down the gameplay session: Init creates game time, the market demands
 * journal, recon, user, city, banners and analytics state in a fixed order, then hooks the camera,
 * touch input and HUD, and builds a global context for the tutorial. Selection lives in
 * _selectedItem and is changed only through Select, which taps, view switches and hints all call.
 * Switching between the city outside and a building inside is split between
 * ShowInsideView/ShowOutsideView, which start camera moves, and the camera tween callbacks. Pause
 * forwards to the subsystems and saves; DeInit undoes what Init set up; Start must follow Init.
 */
namespace TycoonBuilder
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Core.Data;
	using Core.Localization;
	using Core.Messaging;
	using DependecyInjection;
	using Gameplay.Infrastructure.Cities.Controllers;
	using GameRolesBehaviourSystem;
	using InputSystem;
	using TutorialSystem;
	using UnityEngine;
	using UnityEngine.UI;
	using Random = UnityEngine.Random;

	public class GameController : IDeInitializable, IPausable, IHasIdentifier, IInteractable,
		IController<GameState, GameStaticData>, IStateOwner<GameState>
	{
		/// <summary>
		/// Returned by Id; CreateGlobalContext stores interaction items under their Id.
		/// </summary>
		public const string kGameControllerKey = "game_controller";

		/// <summary>
		/// Assigned in SetupMainUI from the object named HUDPanel; TutorialPanelController,
		/// HUDSiblinIndex, GetState and the view methods all read through it.
		/// </summary>
		public InGameHUDController InGameHUDController;

		private UserController _user = new UserController();
		private CityController _city;
        private Banners.BannersController _bannersController;
        private GameSceneUIController _uiController;
		private GameTimeController _gameTime;
		private Journaling.MarketDemandsJournal _marketDemandsJournal = new Journaling.MarketDemandsJournal();
		private GameRolesBehaviourSystem.ReconController _recon;
		private GameRolesBehaviourSystem.HumanRouteBalancer _routeBalancer = new GameRolesBehaviourSystem.HumanRouteBalancer();

		private TutorialManager _tutorialManager;

		private GameStaticData _staticData;

        private CameraBehaviour _cameraBehaviour;

		private QuestsRewardNotificationController _questsRewardController;

		/// <summary>
		/// Copied from the loaded state in Init and stamped onto whatever state SaveGameState
		/// writes.
		/// </summary>
		private int _currentManifestVersion;

		public void ApplyActiveRewards()
		{
			Messaging.GlobalMessageBus.Post(this, new ApplyActiveRewardMessage());
		}

		public System.Collections.Generic.IList<string> FetchPurchasedCelebrityIds()
		{
			return _user.FetchPurchasedCelebrityIds();
		}

		public IUserController User => _user;
		public ICityController City => _city;
        public IGameTime Time => _gameTime;
		public Journaling.MarketDemandsJournal MarketDemandsJournal => _marketDemandsJournal;

		public HumanRouteBalancer RouteBalancer => _routeBalancer;
		public GameRolesBehaviourSystem.ReconController Recon => _recon;

		public IBannersController Banners => _bannersController;

		public CameraBehaviour Camera => _cameraBehaviour;

		public GameStaticData StaticData => _staticData;

		public TutorialPanelController TutorialPanelController => InGameHUDController.TutorialPanelController;

		public int HUDSiblinIndex => InGameHUDController.transform.GetSiblingIndex();

		public bool IsTutorialEnable { get; private set; }
		public bool IsTutorialStarted => _tutorialManager != null && _tutorialManager.IsTutorialStarted;

		public Core.Data.IDynamicContext Context
		{
			get; private set;
		}

		/// <summary>
		/// Written only by Select; it passes through null before a new selection is stored.
		/// </summary>
		private readonly Property<ISelectable> _selectedItem = new Property<ISelectable>();

		public IReadOnlyProperty<ISelectable> SelectedItem
		{
			get
			{
				return _selectedItem;
			}
		}

		/// <summary>
		/// To have ability to communicate with every single point in game.
		/// </summary>
		public string Id
		{
			get
			{
				return kGameControllerKey;
			}
		}

		/// <summary>
		/// Created in the constructor with this controller as its owner; it is readonly, so it
		/// stays the same instance for the controller's lifetime.
		/// </summary>
		private readonly Property<bool, IInteractable> _isInteractive;
		/// <summary>
		/// Reaction of all game elements to player's touches.
		/// </summary>
		public Property<bool, IInteractable> IsInteractive
		{
			get
			{
				return _isInteractive;
			}
		}

		/// <summary>
		/// The registered lambdas read the fields when a dependency is resolved, not now, so
		/// IGameTime, ICityController and ReconController resolve to null until Init assigns them;
		/// IUserController is already usable because _user is created with the field.
		/// </summary>
		public GameController()
		{
			_isInteractive = new Property<bool, IInteractable>(this);

			// register dependefor owner's inner controllers.
			DependencyResolver<IGameTime>.Register(() => _gameTime);
			DependencyResolver<ICityController>.Register(() => City);
			DependencyResolver<GameRolesBehaviourSystem.ReconController>.Register(() => Recon);
			DependencyResolver<IUserController>.Register (() => User);
		}

		/// <summary>
		/// Order matters: _cameraBehaviour must be fetched before SetBuildingsCameraData and the
		/// camera subscriptions, SetupMainUI must run before the tutorial panel is initialised
		/// because it assigns InGameHUDController, and Game.Interaction.Register runs before
		/// CreateGlobalContext, which reads Game.Interaction.Items.
		/// </summary>
		public void Init(GameState state, GameStaticData staticData)
		{
			_staticData = staticData;
			_currentManifestVersion = state.UsedManifestVersion;

			_gameTime = GameTimeController.Create(state.GameTime, staticData.GameTime);
			_marketDemandsJournal.AsController().Init(state.MarketDemandsJournalState, staticData.Journaling.MarketDemandsSettings);

            _cameraBehaviour = UnityEngine.Camera.main.gameObject.GetComponent<CameraBehaviour>();

			_recon = new GameRolesBehaviourSystem.ReconController();
			_recon.Init(state.ReconState);

			_user.Init(state.User, staticData);

			_city = new CityController();
			_city.Init(state.City, staticData.City);
			_city.Look.ValueChanged += CityLook_ValueChanged;
			_city.InitNavigationSystem(staticData.NavigationGraph);
			_city.InitSpawnDestroySystem(staticData.SpawnDestroyCityData);
			_city.InitCitizenCrossRoadSystem(staticData.CitizenCrossRoadStatic);

			_bannersController = global::Banners.BannersController.Create(state.AdsState, staticData.Ads);

            AppAnalyticTracker.Instance.InitInGameController(state.AnalyticsState);

			// Falls back to a default BuildingsCameraData when the city data has none.
			_cameraBehaviour.SetBuildingsCameraData(staticData.City.BuildingsCamera ?? new BuildingsCameraData());

			SubscribeOnTouchEvents();
			SubsribeToCameraEvents();

			SetupMainUI();

			InGameHUDController.TutorialPanelController.Init(state.TutorialButton);

			User.Experience.AddExperience(0);

			IsInteractive.ValueChanged += IsInteractive_ValueChanged;
			// If this raises ValueChanged, IsInteractive_ValueChanged subscribes to touch input
			// again; SubscribeOnTouchEvents unsubscribes first, so handlers are not added twice.
			IsInteractive.Set(true, true);

			_city.ShowOutsideLook();

			Game.Interaction.Register(this);

			Context = CreateGlobalContext();

			// The tutorial manager exists only when the saved state enables it; Start,
			// SaveGameState, GetState and DeInit all check it for null.
			IsTutorialEnable = state.IsTutorialEnable;
			if (IsTutorialEnable)
			{
				_tutorialManager = TutorialManager.Create(state.Tutorial, _staticData.Tutorial);
			}
		}

		/// <summary>
		/// UnSetupMainUI must run before _uiController is cleared, because it removes HUD handlers
		/// bound to that instance's methods; analytics and input are torn down only if their
		/// singletons still exist.
		/// </summary>
		public void DeInit()
		{
			_gameTime.DeInit();
			_marketDemandsJournal.AsController().DeInit();
			_user.DeInit();
			_city.DeInit();
			_bannersController.DeInit();

            if (AppAnalyticTracker.Exists)
            {
                AppAnalyticTracker.Instance.DeinitInGameController();
            }

			UnsubscribeOnTouchEvents();
			UnSubsribeFromCameraEvents();

			UnSetupMainUI();

			IsInteractive.ValueChanged -= IsInteractive_ValueChanged;

			Context = null;

			if (_tutorialManager != null)
			{
				_tutorialManager.DeInit();
			}

			if(_uiController != null)
			{
				_uiController.Destroy();
			}
			_uiController = null;
			_staticData = null;
			NotificationScripts.NotificationCenter.Instance.RemoveAllObservers();
		}

		/// <summary>
		/// The tutorial starts with the Context built at the end of Init, so Start is only valid
		/// after Init.
		/// </summary>
		public void Start()
		{
            AppAnalyticTracker.Instance.StartInGameController();

			if (_tutorialManager != null)
			{
				_tutorialManager.Start(Context);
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

		/// <summary>
		/// While the tutorial holds a TempGameState, that object is saved instead of the live
		/// state, and its UsedManifestVersion is overwritten with the version read in Init.
		/// </summary>
		public void SaveGameState()
		{
			GameState state = null;

			if (_tutorialManager != null && _tutorialManager.TempGameState != null)
			{
				state = _tutorialManager.TempGameState;
			}
			else
			{
				state = GetState();
			}

			state.UsedManifestVersion = _currentManifestVersion;

			GameState.Save(state);
		}

		/// <summary>
		/// Builds a fresh snapshot from every subsystem; Tutorial is null when no tutorial manager
		/// was created.
		/// </summary>
		public GameState GetState()
		{
            return new GameState
			{
                AdsState = _bannersController.GetState(),
				City = _city.GetState(),
				User = _user.GetState(),
                AnalyticsState = AppAnalyticTracker.Instance.GetInGameControllerState(),
				GameTime = _gameTime.GetState(),
				MarketDemandsJournalState = _marketDemandsJournal.AsController().GetState(),
				Tutorial = _tutorialManager == null ? null : _tutorialManager.GetState(),
				TutorialButton = InGameHUDController.TutorialPanelController.GetState(),
				IsTutorialEnable = IsTutorialEnable,
				ReconState = _recon.GetState(),
				NotificationState = Game.GetNotificationState(),
			};
		}

		// Select
		public void Select(ISelectable selection)
		{
			// Selection is refused while the camera animates between outside and inside, so a tap
			// during the transition changes nothing.
			if (_cameraBehaviour.IsLookChangingAnimation)
			{
				Debug.LogWarning("Ignore selection when look changing animation playing", selection as UnityEngine.Object);
				return;
			}

			// Reselecting the current item does nothing; otherwise the old item is told it is
			// deselected before the new one, if any, is told it is selected.
			if (_selectedItem.Value != selection)
			{
				if (_selectedItem.Value != null)
				{
					_selectedItem.Value.Select(false);
				}

				_selectedItem.Set(null, false);
				_selectedItem.Set(selection, false);

				if (_selectedItem.Value != null)
				{
					_selectedItem.Value.Select(true);
				}
			}
		}

		/// <summary>
		/// Only starts the camera move; the city's look is switched to inside later, in
		/// Camera_OnShowInsideTweenCallback, once the tween reports back.
		/// </summary>
		public void ShowInsideView(IBuildingController building)
		{
			if (_city.Look.Value == LocationStates.Interrior || _cameraBehaviour.IsLookChangingAnimation)
			{
				return;
			}

			Select(null);

			WindowsPool.Instance.HideAllWindowsExceptTypes(new[]
			{
					WindowType.LevelUpWindow,
					WindowType.DebugInfoWindow,
				});

            Game.Controller._bannersController.NewsBanner.Hide();

			var house = ViewController.Instance.CityPresenter.GetBuildingForID(building.Id);
			Camera.ShowInsideView(house);

			ViewController.Instance.AudioManager.SoundChannel.Play("Reverse");
		}

		/// <summary>
		/// Unlike ShowInsideView, the city look and HUD switch immediately, and the tween callback
		/// sets the outside look again; when the method returns early, onComplete is never called.
		/// </summary>
		public void ShowOutsideView(Action onComplete = null)
		{
			if (_city.Look.Value == LocationStates.Exterrior || _cameraBehaviour.IsLookChangingAnimation)
			{
				return;
			}

			Select(null);

			_city.ShowOutsideLook();
			InGameHUDController.SetState(InGameHUDController.HUDViewState.OutsideView);

			WindowsPool.Instance.HideAllWindowsExceptTypes(new[]
			{
					WindowType.LevelUpWindow,
					WindowType.DebugInfoWindow,
					WindowType.ReconWindow,
				});

			Camera.ShowOutsideView(onComplete);

			ViewController.Instance.AudioManager.SoundChannel.Play("Reverse");
		}

		/// <summary>
		/// Combines four sources: localization, every interaction item keyed by its Id (items with
		/// a null or empty Id are skipped), the presenter of each city building keyed by the
		/// presenter's Id, and the resource manager.
		/// </summary>
		private IDynamicContext CreateGlobalContext()
		{
			var context = new ComposedContext();

			var interactiveSubContext = new DynamicContext();
			foreach (var item in Game.Interaction.Items)
			{
				if (string.IsNullOrEmpty(item.Id))
				{
					continue;
				}

				interactiveSubContext.Set(item.Id, item);
			}

			var renderItemSubContext = new DynamicContext();
			var renderService = ViewController.Instance.CityPresenter;
			foreach (var building in City.Buildings)
			{
				var uiRenderItem = renderService.GetBuildingForID(building.Id);
				renderItemSubContext.Set(uiRenderItem.Id, uiRenderItem);
			}

			context.Add(new LocalizationContext());
			context.Add(interactiveSubContext);
			context.Add(renderItemSubContext);
			context.Add(AppResources.Instance.ResourceManager);

			return context;
		}

		private void CityLook_ValueChanged(LocationStates look)
		{
			// Interrior maps to InsideView; every other look maps to OutsideView.
			InGameHUDController.SetState(look == LocationStates.Interrior ? InGameHUDController.HUDViewState.InsideView : InGameHUDController.HUDViewState.OutsideView);
		}

        #region Input
		/// <summary>
		/// Touches on UI are ignored; taps that hit a HumanPresenter or BuildingPresenter keep the
		/// current selection, and any other world tap clears it.
		/// </summary>
		private void Input_OnSimpleTap(Gesture gesture)
		{
            if (gesture.UITouch) return;
            if (CheckTarget(gesture.Target)) return;

			Select(null);
		}

		private void Input_OnDoubleTap(Gesture gesture)
		{
            if (gesture.UITouch) return;
            if (CheckTarget(gesture.Target)) return;


			Select(null);
		}

		/// <summary>
		/// The start of a swipe or pinch outside the UI always clears the selection, whatever it
		/// hits.
		/// </summary>
		private void Input_Swipe(Gesture gesture)
		{
            if (gesture.UITouch) return;
			Select(null);
		}

		private void Input_Pinch(Gesture gesture)
		{
            if (gesture.UITouch) return;
			Select(null);
		}

        /// <summary>
        /// Uses Unity's implicit bool on components, so the result is true when either presenter
        /// component is attached; a null target counts as no hit.
        /// </summary>
        private bool CheckTarget(GameObject target)
        {
            if (target != null)
            {
                return (target.GetComponent<HumanPresenter>() || target.GetComponent<BuildingPresenter>());
            }

            return false;
        }
		#endregion

		#region Camera

		/// <summary>
		/// Runs when the inside tween finishes and is the point where the city actually enters the
		/// building's interior.
		/// </summary>
		private void Camera_OnShowInsideTweenCallback(BuildingPresenter house)
		{
			_city.ShowInsideLook(house.Controller);

			WindowsPool.Instance.HideAllWindowsExceptTypes(new[]
			{
					WindowType.LevelUpWindow,
					WindowType.DebugInfoWindow,
				});
		}

		private void Camera_OnShowOutsideTweenCallback(BuildingPresenter house)
		{
			_city.ShowOutsideLook();

			WindowsPool.Instance.HideAllWindowsExceptTypes(new[]
			{
					WindowType.LevelUpWindow,
					WindowType.DebugInfoWindow,
					WindowType.ReconWindow,
				});
		}

		private void Camera_OnCenterOnHumanCallback(HumanPresenter human)
		{
		}

		private void Camera_OnCenterOnBuildingCallback(BuildingPresenter building)
		{
		}


		#endregion

		void Hud_OnBackToMapButtonClick()
		{
			ShowOutsideView();
		}

		void Hud_OnNewsButtonClick()
		{
			_bannersController.ShowNewsBanner();
		}

		private void WatchTutorCommand()
		{
			// The message is posted before the tutorial URL is opened.
			Messaging.GlobalMessageBus.Post(this, new TutorialWatchMessage("game controller"));
			Application.OpenURL(GameConstants.UI.GreetingWindow.WatchTutorialURL);
		}

		#region HINT

		/// <summary>
		/// Holds the scheduler id of the newest hint arrow's repeating update, so HideHintArrow can
		/// cancel it.
		/// </summary>
		private uint _currentHintId = 0;
		/// <summary>
		/// If the human is not staff of any building, or that building reserves them, the camera
		/// centres on them outside; otherwise that building's interior is shown. From another
		/// interior, both paths first go outside and run the next step in the completion callback,
		/// and the arrow is shown for 5 seconds.
		/// </summary>
		public void FindHumanHint(IHuman human, bool showHintArrow = true, bool needSelect = true, bool needHideAllWindow = true)
		{
			if (!human.GetPresenter().gameObject.activeInHierarchy)
			{
				Logger.Error.Log (this, "FindHumanHint: human.GetPresenter().gameObject is not activeInHierarchy!");
				return;
			}

			if (needHideAllWindow)
			{
				WindowsPool.Instance.HideAllWindowsExceptTypes(new[]
				{
					WindowType.LevelUpWindow,
					WindowType.DebugInfoWindow,
				});
			}

			var building = ViewController.Instance.CityPresenter.GetBuildingWithStaff(human);
			// GetBuildingWithStaff returning null sends the human down the outside path.
			if (building == null || building.GetPresenter().IsStaffReserved(human))
			{
				if (City.Look.Value == LocationStates.Interrior)
				{
					ShowOutsideView(() =>
					{
						Camera.CenterOnHuman(human);

						if (needSelect)
						{
							Select(human);
						}
					});
				} else
				{
					Camera.CenterOnHuman(human);
				}

				if (showHintArrow)
				{
					ShowHintArrow(human, 5);
				}
			} else
			{
				if (City.CurrentInterrior.Value != building)
				{
					if (City.Look.Value == LocationStates.Interrior)
					{
						ShowOutsideView(() =>
						{
							ShowInsideView(building);
						});
					}
					else
					{
						ShowInsideView(building);
					}
				}

				if (showHintArrow)
				{
					ShowHintArrow(human, 5);
				}
			}

			// Runs at once even when the outside-view callback will also select the human after
			// the transition.
			if (needSelect)
			{
				Select(human);
			}
		}

		/// <summary>
		/// A repeating update every 0.01 seconds keeps the pointer 5.35 units above the target as
		/// it moves; a one-shot timer after time seconds cancels that update and hides the pointer.
		/// Only the newest id is kept, and each earlier arrow is still stopped by its own timer.
		/// </summary>
		private void ShowHintArrow(IPositionable target, float time)
		{
            var pController = PointerController.Current(PointerType.CrewFindArrow);

            uint hint = Director.Instance.Scheduler.ScheduleUpdate(() =>
			{
                pController.ShowPointer(target.Position.Value + Vector3.up * 5.35f, Vector2.zero, 0);
			}, 0.01f);

			Director.Instance.Scheduler.Schedule(() =>
			{
				Director.Instance.Scheduler.UnSchedule(hint);

                pController.HidePointer();
			}, time);

			_currentHintId = hint;
		}

		/// <summary>
		/// Cancels only the newest hint update and hides both the crew-find and the plain arrow
		/// pointers, each if it exists.
		/// </summary>
		public void HideHintArrow()
		{
			var pController = PointerController.Current(PointerType.CrewFindArrow);
			var arrowC = PointerController.Current(PointerType.Arrow);

			Director.Instance.Scheduler.UnSchedule(_currentHintId);
			if (pController != null)
				pController.HidePointer();
			if (arrowC != null)
				arrowC.HidePointer();
		}

		#endregion

		/// <summary>
		/// _uiController is created first because several HUD events are bound to its methods; if
		/// no HUDPanel is found, none of the HUD wiring happens and InGameHUDController keeps its
		/// earlier value.
		/// </summary>
		private void SetupMainUI()
		{
			_uiController = new GameSceneUIController();
			_uiController.Init(this);

			GameObject hud = GameObject.Find("HUDPanel");
			if (hud != null)
			{
				InGameHUDController = hud.GetComponent<InGameHUDController>();

				InGameHUDController.Init();

				InGameHUDController.OnBackButtonClick += Hud_OnBackToMapButtonClick;
				InGameHUDController.OnLinkButtonClicked += _uiController.OpenWarehouseLinkingWindow;
				InGameHUDController.OnNewsButtonClick += Hud_OnNewsButtonClick;
				InGameHUDController.OnInfoButtonClick += _uiController.OpenInfoWindow;
				InGameHUDController.OnBuildingInfoButtonClick += _uiController.OpenBuildingInfoWindow;
				InGameHUDController.OnStaffButtonClick += _uiController.OpenStaffWindow;
				InGameHUDController.OnCollectionButtonClick += _uiController.OpenCollectionWindow;

				_questsRewardController = hud.GetComponent<QuestsRewardNotificationController>();
				// The quests reward component is optional; Unity's bool check skips it when
				// absent.
				if(_questsRewardController)
				{
					_questsRewardController.Init();
				}
			}
		}

		/// <summary>
		/// Removes exactly the handlers SetupMainUI added, then destroys the HUD.
		/// </summary>
		private void UnSetupMainUI()
		{
			InGameHUDController.OnBackButtonClick -= Hud_OnBackToMapButtonClick;
			InGameHUDController.OnLinkButtonClicked -= _uiController.OpenWarehouseLinkingWindow;
			InGameHUDController.OnNewsButtonClick -= Hud_OnNewsButtonClick;
			InGameHUDController.OnInfoButtonClick -= _uiController.OpenInfoWindow;
			InGameHUDController.OnBuildingInfoButtonClick -= _uiController.OpenBuildingInfoWindow;
			InGameHUDController.OnStaffButtonClick -= _uiController.OpenStaffWindow;
			InGameHUDController.OnCollectionButtonClick -= _uiController.OpenCollectionWindow;
			InGameHUDController.Destroy();

			if (_questsRewardController)
			{
				_questsRewardController.DeInit();
			}
		}

		/// <summary>
		/// Game time is paused after the other subsystems and the pause message is posted; saving
		/// comes last, so the state is captured with everything paused.
		/// </summary>
		public void Pause()
		{
            AppAnalyticTracker.Instance.OnPause();

			_user.Pause();
			_city.Pause();
			_bannersController.Pause();
			_gameTime.Pause();

			Messaging.GlobalMessageBus.Post(this, new GamePauseMessage());

			SaveGameState();
		}

		/// <summary>
		/// Game time resumes last, after the subsystems and analytics; unlike Pause, no message is
		/// posted.
		/// </summary>
		public void Resume()
		{
			_user.Resume();
			_city.Resume();
			_bannersController.Resume();
            AppAnalyticTracker.Instance.OnResume();

			_gameTime.Resume();
		}

		private void SubsribeToCameraEvents()
		{
			_cameraBehaviour.OnShowInsideTweenCallback += Camera_OnShowInsideTweenCallback;
			_cameraBehaviour.OnShowOutsideTweenCallback += Camera_OnShowOutsideTweenCallback;
			_cameraBehaviour.OnCenterOnHumanCallback += Camera_OnCenterOnHumanCallback;
			_cameraBehaviour.OnCenterOnBuildingCallback += Camera_OnCenterOnBuildingCallback;
		}

		/// <summary>
		/// _cameraBehaviour is only set during Init, so the null guard lets teardown run without
		/// it.
		/// </summary>
		private void UnSubsribeFromCameraEvents()
		{
			if (_cameraBehaviour == null) return;

			_cameraBehaviour.OnShowInsideTweenCallback -= Camera_OnShowInsideTweenCallback;
			_cameraBehaviour.OnShowOutsideTweenCallback -= Camera_OnShowOutsideTweenCallback;
			_cameraBehaviour.OnCenterOnHumanCallback -= Camera_OnCenterOnHumanCallback;
			_cameraBehaviour.OnCenterOnBuildingCallback -= Camera_OnCenterOnBuildingCallback;
		}

        /// <summary>
        /// Unsubscribing first means repeated calls, as from Init and the IsInteractive handler,
        /// leave a single registration of each handler.
        /// </summary>
        private void SubscribeOnTouchEvents()
        {
			UnsubscribeOnTouchEvents();

            // Register touch events
            InputManager.Instance.OnSimpleTap += Input_OnSimpleTap;
			InputManager.Instance.OnDoubleTap += Input_OnDoubleTap;
			InputManager.Instance.OnSwipeStart += Input_Swipe;
			InputManager.Instance.OnPinchStart += Input_Pinch;
        }

		/// <summary>
		/// Skips removal when the InputManager no longer exists, so teardown does not fail once it
		/// is gone.
		/// </summary>
		private void UnsubscribeOnTouchEvents()
		{
			// Unregister touch events
			if (InputManager.Exists)
			{
				InputManager.Instance.OnSimpleTap -= Input_OnSimpleTap;
				InputManager.Instance.OnDoubleTap -= Input_OnDoubleTap;
				InputManager.Instance.OnSwipeStart -= Input_Swipe;
				InputManager.Instance.OnPinchStart -= Input_Pinch;
			}
		}
	}
}
