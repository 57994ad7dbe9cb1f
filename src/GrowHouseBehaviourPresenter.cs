/*
 * Presents a grow house. It spawns planter presenters at configured places, spawns weed container
 * presenters while the object is enabled, and opens the strain picker when an empty planter is
 * tapped. Init builds the planters first. It then subscribes to the building look, the
 * controller's planter collection, the current window and the planter-tap notification. Planters
 * are visible only while the building look is Inside. Containers are created in OnEnable and
 * recycled in OnDisable, so they exist only while the presenter is active.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using NotificationScripts;
using PlantsModels;
using UnityEngine;

public class GrowHouseBehaviourPresenter : BuildingBehaviourPresenter<GrowHouseBehaviourController>
{
    private List<PlanterPresenter> _planters;
    [SerializeField]
    private PlacesComponent _containerPlaces;
    [SerializeField]
    private PlanterPlaceInfo[] _planterPlacesInfo;
    [SerializeField]
    private GameObject _containerPrefab;
    [SerializeField]
    private GameObject _planterPrefab;
    private List<WeedContainerPresenter> _containers;
    
    private BuildingStaffYawnAudioController _yawnAudioController; 
    
    [SerializeField]
    private Vector3 _planterShowAnimationPositionDelta = new Vector3(0f, 1f, 0f);

    public List<PlanterPresenter> Planters { get { return _planters; } }

    protected override void Init()
    {
        // Planters
        InitPlanters();

        // The controller's pick-up target is the component that holds the container places.
        Controller.PickUpTarget = _containerPlaces;

        Controller.Building.Look.ValueChanged += BuildingLookChanged;

        Controller.Planters.CollectionChanged += Controller_Planters_CollectionChanged;

        MonoSingleton<WindowsPool>.Instance.CurrentWindow.ValueChanged += OnWindowOpened;
        NotificationCenter.Instance.AddObserver(HandlePlanterTappedNotification, "PlanterTappedNotification", true);
        
        _yawnAudioController = new BuildingStaffYawnAudioController(Controller.Building);
        _yawnAudioController.Start();
    }

    public void Controller_Planters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            // isInside is passed as the show-animation flag, so the particle effect plays only for
            // planters added while the inside view is showing.
            bool isInside = Controller.Building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside;
            // New planters take the next place infos after the existing ones. For example, with 2
            // planters the first added item uses index 2, then 3. _planterPlacesInfo must have
            // that many entries or the indexing throws.
            int number = _planters.Count;
            foreach (var item in e.NewItems)
            {
                AddPlanter((IPlanterController)item, _planterPrefab, _planterPlacesInfo[number++], isInside);
            }
        }
        else
        {
            // Only additions are handled. Any other collection change throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

    private void OnEnable()
    {
        // With no controller nothing is built, and containers are not created until the next time
        // the object is enabled.
        if (Controller == null)
        {
            return;
        }
        
        InitContainers();
    }
    
    private void OnDisable()
    {
        // Nothing has been created yet, so there is nothing to recycle.
        if (_containers == null)
        {
            return;
        }
        
        RecycleContainers();
    }

    private void InitContainers()
    {
        var places = _containerPlaces.Places;
        
        // The list is kept across enable cycles, and RecycleContainers empties it each time.
        if(_containers == null)
        {
            _containers = new List<WeedContainerPresenter>(places.Length);
        }

        
        for (var i = 0; i < Controller.Containers.Count; i++)
        {
            // Containers beyond the number of places are logged and get no presenter.
            if (places.Length <= i)
            {
                Logger.Error.Log(this, "Presenter places count in is less than containers in controller");
                continue;
            }
            
            var container = Controller.Containers[i];
            var containerPresenter = WeedContainerPresenter.Create(container, _containerPrefab, places[i]);
            _containers.Add(containerPresenter);
            container.Position.Set(places[i].position, false);
        }
    }
    
    private void RecycleContainers()
    {
        // Going from back to front keeps RemoveAt from shifting items that have not yet been
        // visited.
        for (var i = _containers.Count-1; i >= 0; i--)
        {
            _containers[i].Recycle();
            _containers.RemoveAt(i);
        }
    }

    private void InitPlanters()
    {
        // Planter i is placed with place info i, so _planterPlacesInfo needs at least as many
        // entries as there are planters.
        _planters = new List<PlanterPresenter>(Controller.Planters.Count);
        for (var i = 0; i < Controller.Planters.Count; i++)
        {
            AddPlanter(Controller.Planters[i], _planterPrefab, _planterPlacesInfo[i]);
        }
    }


    private void BuildingLookChanged(GameConstants.BuildingConstants.BuildingLook buildingLook)
    {
        bool isInside = buildingLook == GameConstants.BuildingConstants.BuildingLook.Inside;

        for (int i = 0; i < _planters.Count; i++)
        {
            _planters[i].SetActive(isInside);
        }
    }

    void OnWindowOpened(BaseWindowController window)
    {
        if(window == null)
            return;
        WindowType type = window.Type;
        if (type == WindowType.ProductSelectWindow)
        {
        }
    }

    /// <summary>
    /// A tap on an empty planter of this building opens the strain picker linked to that planter,
    /// showing the tapped strain and the planter's buffs.
    /// </summary>
    private void HandlePlanterTappedNotification(Notification notification)
    {
        // The notification is global, so taps on planters of other buildings and on planters that
        // already hold a plant are ignored.
        var planter = notification.Sender as PlanterPresenter;
        if (planter == null || !_planters.Contains(planter) || planter.Controller.CurrentPlant != null)
        {
            return;
        }

        // An existing strain picker window from the pool is reused; otherwise a new one is created
        // and initialised.
        var window = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.ProductSelectWindow) as ProductSelectWindowController;
        if (window == null)
        {
            window = new ProductSelectWindowController(WindowsPriority.MiddlePriority);
            window.Init();
        }
        window.SetLinkedPlanter(planter);
        MonoSingleton<WindowsPool>.Instance.ShowWindow(window);
        // The data entries are read with as, so an entry of another type arrives as null.
        window.SetSelected(notification.Data["StrainKey"] as PlantStrain);
        window.UpdateBuffs(notification.Data["buffs"] as Buffs);
    }

    private void OnDestroy()
    {
        NotificationCenter.Instance.RemoveObserver(HandlePlanterTappedNotification, "PlanterTappedNotification");
    }

    private void AddPlanter(IPlanterController controller, GameObject prefab, PlanterPlaceInfo placeInfo, bool shouldPlayShowAnimation = false)
    {
        var planter = PlanterPresenter.Create(controller, _planterPrefab, placeInfo);
        // Visibility follows the current look, so a planter added while the view is outside stays
        // hidden.
        planter.SetActive(Controller.Building.Look.Value == GameConstants.BuildingConstants.BuildingLook.Inside);
        _planters.Add(planter);
        controller.Position.Set(placeInfo.PlanterPosition.position, false);

        if (shouldPlayShowAnimation)
        {
            // The particle effect is placed relative to the planter, by default one unit above it.
            var particlePosition = planter.transform.position + _planterShowAnimationPositionDelta;
            GameParticles.PlayParticleAnimation("PF_WorkingPlaceShow", particlePosition, null, true);
        }
    }
}
