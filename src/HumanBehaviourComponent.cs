/*
 * Picks the behaviour object that drives a human and replaces it when the human's post, its game
 * zone or the behaviour's own end calls for it. Some posts map straight to their own behaviour
 * states. For other posts the active game zone decides, and with no zone GameZone's default is
 * used. SetBehaviour is the single switch point: it deactivates the old behaviour, hands the new
 * one to the controller, subscribes to its finished and failed events and activates it. Enabling
 * and disabling the component rebinds those handlers and reactivates or deactivates the current
 * behaviour.
 */
using GameRolesBehaviourSystem;
using UnityEngine;

public class HumanBehaviourComponent : BehaviourPresenter<HumanPresenter>
{
#pragma warning disable 0414
    /// <summary>
    /// Filled with the active behaviour's type name so the inspector shows what is running.
    /// </summary>
    [System.Obsolete("Don't use it, it's just for debug in editor")]
    public string CurrentBehaviourName;
#pragma warning restore 0414

    private HumanPresenter _humanPresenter;
    private GameZone _activeGameZone;
    private IHumanBehaviour _activeBehaviour;

    public override void Init(HumanPresenter presenter)
    {
        _humanPresenter = presenter;
        _humanPresenter.OnPostUpdatedEvent += HumanPresenter_OnPostUpdated;
    }

    protected void OnDestroy()
    {
        _humanPresenter.OnPostUpdatedEvent -= HumanPresenter_OnPostUpdated;
    }

    public void Activate()
    {
        // A behaviour the controller already holds takes precedence over a fresh lookup.
        IHumanBehaviour behaviour = _humanPresenter.Controller.Behaviour;
        if (behaviour == null)
        {
            behaviour = GetBehaviourForHuman(_humanPresenter, _activeGameZone);
        }

        SetBehaviour(behaviour);
    }

    /// <summary>
    /// Deactivates the current behaviour but keeps the reference and its event subscriptions.
    /// </summary>
    public void DeactiveActiveBehaviour()
    {
        if (_activeBehaviour != null)
        {
            _activeBehaviour.Deactivate();
        }
    }

    public void Deactivate()
    {
        if (_activeGameZone != null)
        {
            GameZoneExit(_activeGameZone);
        }
    }

    public void GameZoneEnter(GameZone gameZone)
    {
        // The old zone is exited first, so GameZoneChanged runs with null and then with the new
        // zone.
        if (_activeGameZone != null)
        {
            GameZoneExit(_activeGameZone);
        }

        _activeGameZone = gameZone;
        GameZoneChanged(gameZone);
    }

    public void GameZoneExit(GameZone gameZone)
    {
        // An exit for a zone other than the active one is ignored.
        if (_activeGameZone == gameZone)
        {
            _activeGameZone = null;
            GameZoneChanged(null);
        }
    }

    public void SetBehaviour(IHumanBehaviour behaviour)
    {
        if (_activeBehaviour != null)
        {
            // A behaviour of the same type as the active one is dropped, even if it is a different
            // instance.
            if (_activeBehaviour.GetType() == behaviour.GetType())
            {
                return;
            }

            _activeBehaviour.OnFinished -= ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed -= ActiveBehaviour_Ended;
            _activeBehaviour.Deactivate();
        }

        _activeBehaviour = behaviour;
        _humanPresenter.Controller.SetBehaviour(_activeBehaviour);

        if (_activeBehaviour != null)
        {
            _activeBehaviour = behaviour;
            _activeBehaviour.OnFinished += ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed += ActiveBehaviour_Ended;

            _activeBehaviour.Activate();
            var name = _activeBehaviour.GetType().Name;
            #pragma warning disable 0618
            CurrentBehaviourName = name;
            #pragma warning restore 0618
        }
    }

    public void SetDefaultBehaviour()
    {
        var behaviour = GetDefaultBehaviourForHuman(_humanPresenter);
        SetBehaviour(behaviour);
    }

    private void OnEnable()
    {
        if (_humanPresenter != null)
        {
            // Removing before adding keeps the handler from being attached twice if Init and
            // OnEnable both subscribe.
            _humanPresenter.OnPostUpdatedEvent -= HumanPresenter_OnPostUpdated;
            _humanPresenter.OnPostUpdatedEvent += HumanPresenter_OnPostUpdated;
        }

        if (_activeBehaviour != null)
        {
            _activeBehaviour.OnFinished -= ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed -= ActiveBehaviour_Ended;
            _activeBehaviour.OnFinished += ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed += ActiveBehaviour_Ended;
            _activeBehaviour.Activate();
        }
    }

    private void OnDisable()
    {
        if (_humanPresenter != null)
        {
            _humanPresenter.OnPostUpdatedEvent -= HumanPresenter_OnPostUpdated;
        }

        if (_activeBehaviour != null)
        {
            _activeBehaviour.OnFinished -= ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed -= ActiveBehaviour_Ended;
            _activeBehaviour.Deactivate();
        }
    }

    private void HumanPresenter_OnPostUpdated(HumanCharacteristic.Post post)
    {
        IHumanBehaviour behaviour;
        // A post of None falls back to the default behaviour; a switch happens only when the
        // resulting type differs from the active one.
        if (post != HumanCharacteristic.Post.None)
        {
            behaviour = GetBehaviourForHuman(_humanPresenter, _activeGameZone);
        }
        else
        {
            behaviour = GetDefaultBehaviourForHuman(_humanPresenter);
        }

        if (behaviour != null)
        {
            if (_activeBehaviour == null || behaviour.GetType() != _activeBehaviour.GetType())
            {
                SetBehaviour(behaviour);
            }
        }
    }

    private void GameZoneChanged(GameZone gameZone)
    {
        // Zone changes only fill an empty slot; an active behaviour keeps running across zone
        // changes.
        if (_activeBehaviour != null)
        {
            return;
        }

        var behaviour = GetBehaviourForHuman(_humanPresenter, gameZone);
        if (behaviour != null)
        {
            SetBehaviour(behaviour);
        }
    }

    private IHumanBehaviour GetBehaviourForHuman(HumanPresenter humanPresenter, GameZone gameZone)
    {
        // A disabled human gets no behaviour at all.
        if (humanPresenter == null || !humanPresenter.Controller.Enabled.Value)
        {
            return null;
        }

        var humanPost = humanPresenter.Controller.Post.Value;
        if (humanPost == HumanCharacteristic.Post.Recon)
        {
            return ReconBehaviourState.Create(humanPresenter.Controller);
        }
        if (humanPost == HumanCharacteristic.Post.Policeman || humanPost == HumanCharacteristic.Post.GangMember)
        {
            return PolicemanBehaviourState.Create(humanPresenter.Controller);
        }
        if (humanPost == HumanCharacteristic.Post.Patient)
        {
            return PatientBehaviourState.Create(humanPresenter.Controller);
        }
        if (humanPost == HumanCharacteristic.Post.Prisoner)
        {
            return PrisonerBehaviourState.Create(humanPresenter.Controller);
        }
        // Only humans without one of the fixed posts above reach this point, where the zone
        // decides.
        if (gameZone != null)
        {
            return gameZone.GetHumanBehavior(_humanPresenter);
        }
        return GetDefaultBehaviourForHuman(humanPresenter);
    }

    private IHumanBehaviour GetDefaultBehaviourForHuman(HumanPresenter humanPresenter)
    {
        return GameZone.GetDefaultBehaviour(humanPresenter);
    }

    private void ActiveBehaviour_Ended()
    {
        System.Type prevBehaviourClass = null;
        if (_activeBehaviour != null)
        {
            _activeBehaviour.OnFinished -= ActiveBehaviour_Ended;
            _activeBehaviour.OnFailed -= ActiveBehaviour_Ended;
            prevBehaviourClass = _activeBehaviour.GetType();
            // Clearing the field first lets SetBehaviour accept a behaviour of the same type
            // without its same-type early return.
            _activeBehaviour = null;
        }

        var newBehaviour = GetBehaviourForHuman(_humanPresenter, _activeGameZone);
        if (newBehaviour == null)
        {
            Debug.LogWarning("Can't find behaviour for human.");
            return;
        }

        // Example: if a ReconBehaviourState just ended and the lookup gives a ReconBehaviourState
        // again, the default behaviour is set instead, so the same type does not restart at once.
        IHumanBehaviour behaviourToSet = newBehaviour.GetType() != prevBehaviourClass ? newBehaviour : GetDefaultBehaviourForHuman(_humanPresenter);
        SetBehaviour(behaviourToSet);
    }
}
