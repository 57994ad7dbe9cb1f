/*
 * Runs a radio station building: it creates its radio panel working places from saved state,
 * divides them into groups by building level, and plays audio when the view switches between the
 * building's inside and outside. Init subscribes to the building's look changes and creates the
 * radio player. DeInit removes that subscription and stops and destroys the player. When the look
 * turns to inside, the radio is tried first, and if it cannot play, the building type's inside
 * music and noise play instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using System.Linq;
using UnityEngine;

public class RadioStationBehaviourController : IBuildingBehaviour, IBuildingBehaviourController, IDeInitializable, IStateOwner<BuildingBehaviourState>,
    IRadioStationBehaviour, IController<BuildingBehaviourState, IBuildingController>
{
    private List<RadioPanelController> _radioPanels = new List<RadioPanelController>();
    private Radio.CannabisRadioPlayer _radioPlayer;
    private ObservableCollection<IAlertEventsProvider> _alertProviders = new ObservableCollection<IAlertEventsProvider>();

    #region Constructor
    public RadioStationBehaviourController()
    {

    }
    #endregion

    #region IController<BuildingBehaviourState, IBuildingController> Members
    void IController<BuildingBehaviourState, IBuildingController>.Init(BuildingBehaviourState state, IBuildingController building)
    {
        Init(state as RadioStationBehaviourState, building);
    }
    #endregion

    #region IBuildingBehaviourController members
    public IBuildingController Building { get; private set; }

    #region IWorkingPlaceProvider members
    public IEnumerable<IWorkingPlace> WorkingPlaces { get { return _radioPanels.Cast<IWorkingPlace>(); } }
    #endregion

    /// <summary>
    /// Looks up the static behaviour data for the building's type and current level; the as cast
    /// gives null if that level info is not radio station data.
    /// </summary>
    private BuildingBehaviourType.RadioStationLevelInfo CurrentLevelInfo
    {
        get
        {
            var behaviour = Game.Controller.StaticData.City.GetBuildingBehaviour(Building.Type);
            return behaviour.GetLevelInfo(Building.Level.Value) as BuildingBehaviourType.RadioStationLevelInfo;
        }
    }

    public void Init(RadioStationBehaviourState state, IBuildingController building)
    {
        Building = building;

        // A null state leaves the look subscription, panels and player all unset, so DeInit then
        // has no player to stop.
        if (state == null) return;

        // Subscribed in the same path that creates _radioPlayer, so StopRadio in the handler
        // always finds a player.
        Building.Look.ValueChanged += BuildingLookChanged;

        for (int i = 0; i < state.RadioPanels.Count; i++)
        {
            var panel = state.RadioPanels[i];
            AddPanel(panel);
        }

        _radioPlayer = new Radio.CannabisRadioPlayer();
    }

    public void DeInit()
    {
        // Removing a handler that was never added does nothing in C#, so this is harmless after an
        // Init with a null state.
        Building.Look.ValueChanged -= BuildingLookChanged;
        if (_radioPlayer == null) return;
        _radioPlayer.Stop();
        _radioPlayer.Destroy();
        _radioPlayer = null;
    }

    public BuildingBehaviourState GetState()
    {
        return new RadioStationBehaviourState()
        {
            RadioPanels = _radioPanels.Select(p => p.GetState()).ToList()
        };
    }

    public IObservableReadonlyCollection<IAlertEventsProvider> AlertProviders { get { return _alertProviders; } }
    #endregion

    #region IWorkingPlaceProvider members
    /// <summary>
    /// As an iterator, nothing here runs until the result is enumerated.
    /// </summary>
    public IEnumerable<IWorkingPlace> GetWorkingPlacesByGroup(int group)
    {
        var level = Building.Level.Value;
        // Groups run from 0 to the level, and level 0 or less gives no groups.
        if (level < 1 || group > level) yield break;

        // Panels are split evenly by level with integer division: 6 panels at level 3 gives 2 per
        // group, so group 1 covers indices 2 and 3.
        var inGroupCount = CurrentLevelInfo.RadioPanelsCount / level;

        var sIndex = inGroupCount * group;
        var eIndex = sIndex + inGroupCount;

        for (int i = sIndex; i < eIndex; i++)
        {
            // A panel index past the end is logged and skipped instead of throwing, so a group may
            // yield fewer panels.
            if (i < _radioPanels.Count)
                yield return _radioPanels[i];
            else
                Debug.LogError(Building.DisplayName + ": No radio panel for group " + group);
        }
    }
    #endregion

    private void BuildingLookChanged(GameConstants.BuildingConstants.BuildingLook buildingLook)
    {
        var wasInside = buildingLook == GameConstants.BuildingConstants.BuildingLook.Inside;

        if (wasInside)
        {
            // When the radio cannot play, the building type's inside music plays instead.
            var success = PlayRadio();
            if (!success)
                PlayInsideMusic();
        }
        else
        {
            StopRadio();
        }
    }

    private bool PlayRadio()
    {
        var audio = ViewController.Instance.AudioManager;
        // Any music already playing is stopped before the radio starts, even when no player
        // exists.
        audio.MusicChannel.Stop(0.5f);

        if (_radioPlayer != null)
            return _radioPlayer.Play();

        return false;
    }

    private void StopRadio()
    {
        _radioPlayer.Stop();
    }

    private void PlayInsideMusic()
    {
        var audio = ViewController.Instance.AudioManager;
        audio.MusicChannel.Stop(0.5f);
        // Both channels are stopped first, so a type without audio settings leaves the inside
        // silent.
        audio.NoiseChannel.Stop(0.5f);

        if (Building.Type.audioSettings != null)
        {
            // Only the first key of each list is used, and a missing or empty key leaves that
            // channel stopped.
            var insideMusicKey = Building.Type.audioSettings.InsideMusicKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(insideMusicKey))
            {
                audio.MusicChannel.Play(insideMusicKey, true, 0.5f);
            }
            var insideNoiseKey = Building.Type.audioSettings.InsideNoiseKeys.FirstOrDefault();
            if (!string.IsNullOrEmpty(insideNoiseKey))
            {
                audio.NoiseChannel.Play(insideNoiseKey, true, 0.5f);
            }
        }
    }

    private void AddPanel(RadioPanelState state)
    {
        // A missing saved panel state is replaced by an empty one, so the number of panels still
        // matches the saved list.
        var radioPanelState = state ?? RadioPanelState.CreateEmpty();

        var workingPlace = RadioPanelController.Create(radioPanelState, Building.DisplayName);
        _radioPanels.Add(workingPlace);
    }
}
