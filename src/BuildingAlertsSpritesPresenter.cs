/*
 * Shows a building's alert icons in the world and reports taps on them. GetOrCreateAlerts finds or
 * creates one holder per building under a shared container. Init binds the holder to a
 * BuildingAlertsController, instantiates one BuildingAlertPresenter per available alert type and
 * registers with the interaction system. On each controller update, only the presenter matching
 * the first active alert is shown. Taps are received only while IsInteractive is true, and
 * OnDestroy unsubscribes and disposes the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InputSystem;
using UnityEngine;

public class BuildingAlertsSpritesPresenter: MonoBehaviour, IHasIdentifier, IInteractable
{
    public event Action<GameConstants.BuildingAlerts.AlertType> OnAlertClick;

    private Dictionary<GameConstants.BuildingAlerts.AlertType, BuildingAlertPresenter> _alertPresenters;

    private readonly Property<bool, IInteractable> _isInteractive;
    
    [SerializeField]
    private float _tweenTime = 0.3f;

    [SerializeField]
    private float _positionDeltaX = 0.5f;

    public BuildingAlertsSpritesPresenter()
    {
        _isInteractive = new Property<bool, IInteractable>(this);
    }

    public BuildingAlertsController Сontroller { get; private set; }

    /// <summary>
    /// Derived from this component's hash code, not from the building's Id.
    /// </summary>
    public string Id { get { return GetHashCode().ToString(); } }
    public Property<bool, IInteractable> IsInteractive
    {
        get { return _isInteractive; }
    }

    public static BuildingAlertsSpritesPresenter GetOrCreateAlerts(BuildingPresenter building)
    {
        BuildingAlertsSpritesPresenter result = null;
        // Holders are matched by the name building.Id + "_AlertSprites" among the container's
        // direct children, so one holder is reused per building id.
        var existing = BuildingAlertsContainer.ContainerTransform.Find(building.Id + "_AlertSprites");
        result = existing != null ? existing.GetComponent<BuildingAlertsSpritesPresenter>() : null;
        if (result == null)
        {
            result = new GameObject(building.Id + "_AlertSprites").AddComponent<BuildingAlertsSpritesPresenter>();
            // The holder is placed at the building's alert position and then moved under the
            // container with worldPositionStays true. It keeps that world position but does not
            // follow the building's transform afterwards. Its local rotation is then zeroed
            // relative to the container.
            result.transform.SetParent(building.transform);
            result.transform.position = building.AlertPosition;
            result.transform.SetParent(BuildingAlertsContainer.ContainerTransform, true);
            result.transform.localEulerAngles = Vector3.zero;
        }

        return result;
    }

    public void Init(BuildingAlertsController controller)
    {
        if (controller == null)
            throw new ArgumentNullException("controller");
        if (!controller.CanShowAlerts)
            throw new InvalidOperationException("Connot use passed BuildingAlertsController, it cannot show alers");

        Сontroller = controller;
        Сontroller.AlertsUpdated += OnAlertsToShowChanged;

        // A type listed twice in AvailableAlerts makes Add throw; Load is cached, so calling it on
        // every iteration only loads the first time.
        _alertPresenters = new Dictionary<GameConstants.BuildingAlerts.AlertType, BuildingAlertPresenter>();

        for (int i = 0; i < Сontroller.AvailableAlerts.Length; i++)
        {
            BuildingAlertPresenter alertPresenter = null;
            var alertType = Сontroller.AvailableAlerts[i];
            var resources = BuildingAlertsComponent.Load();
            var alertPrefab = resources.GetPresenterForType(alertType);

            alertPresenter = Instantiate(alertPrefab.gameObject).GetComponent<BuildingAlertPresenter>();
            alertPresenter.transform.SetParent(transform);
            alertPresenter.transform.localPosition = Vector3.zero;
            alertPresenter.Init(_tweenTime, alertType);
            _alertPresenters.Add(alertType, alertPresenter);
        }

        // The handler is attached before the first Set, so the touch subscription can follow that
        // change.
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;
        IsInteractive.Set(true, true);

        Game.Interaction.Register(this);
        
        Show();
        // The initial alert appears without sound.
        ShowActiveAlert(false);
    }

    protected void OnDestroy()
    {
        UnsubscribeOnTouchEvents();
        Game.Interaction.UnRegister(this);
        // After Init, this object owns the controller and disposes of it.
        if (Сontroller != null)
            Сontroller.Dispose();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        IsInteractive.Set(true, false);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        IsInteractive.Set(false, false);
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

    private void SubscribeOnTouchEvents()
    {
        // Removing the handlers first keeps them from being attached twice; double taps use the
        // same handler as simple taps.
        UnsubscribeOnTouchEvents();
        InputSystem.InputManager.Instance.OnSimpleTap += InputManager_OnSimpleTap;
        InputSystem.InputManager.Instance.OnDoubleTap += InputManager_OnSimpleTap;
    }

    private void UnsubscribeOnTouchEvents()
    {
        // Skipped when no InputManager exists, so this can run from OnDestroy without needing one.
        if (InputSystem.InputManager.Exists)
        {
            InputSystem.InputManager.Instance.OnSimpleTap -= InputManager_OnSimpleTap;
            InputSystem.InputManager.Instance.OnDoubleTap -= InputManager_OnSimpleTap;
        }
    }

    private void InputManager_OnSimpleTap(Gesture gesture)
    {
        // Taps on UI and taps with no target are ignored; otherwise the event fires for the alert
        // whose instance was hit.
        if (gesture.UITouch) return;
        GameObject clicked = gesture.Target;
        if (clicked == null)
            return;

        foreach (var p in _alertPresenters.Values)
        {
            if (clicked.Equals(p.gameObject) 
                && OnAlertClick != null)
                OnAlertClick(p.AlertType);
        }
    }
    
    private void OnAlertsToShowChanged()
    {
        ShowActiveAlert();
    }

    private void ShowActiveAlert(bool shouldPlaySound = true)
    {
        // With no active alert every presenter is hidden. Show and Hide ignore repeated calls, so
        // alerts that have not changed do not restart their fades.
        AlertData activeAlert = Сontroller.ActiveAlerts.FirstOrDefault();

        foreach (var alertPresenter in _alertPresenters.Values)
        {
            if (activeAlert != null && activeAlert.AlertType == alertPresenter.AlertType)
                alertPresenter.Show(shouldPlaySound);
            else
                alertPresenter.Hide();
        }
    }
    private void SortAlertsByProirity()
    {
        var activeAlerts = Сontroller.ActiveAlerts;
        int allyIndex = 0;
        foreach (var al in activeAlerts)
        {
            var presenter = _alertPresenters[al.AlertType];
            int newX = activeAlerts.Count / 2 - allyIndex++;
            presenter.transform.localPosition = new Vector3(_positionDeltaX * newX, 0, _positionDeltaX * newX);
        }
    }
}
