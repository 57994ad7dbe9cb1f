/*
 * Drives one autoplant button through three looks: Enabled (clickable, idle), Turned (autoplanting
 * on, showing the current strain's name and icon plus a close marker) and Disabled (not
 * clickable). AddObserver stores one callback and subscribes to the Clicked event of the
 * presenter's command. Each click then flips between Enabled and Turned and reports the new on/off
 * value to that callback. SetState records State after applying the look, and click handling reads
 * State so that clicks are ignored while the button is Disabled.
 */
using System;
using UnityEngine;
using PlantsModels;
using UnityEngine.UI;

[Serializable]
public class AutoplantingButton : MonoBehaviour
{
    #region UI Fields

    [SerializeField]
    private UIButtonPresenter _uiButtonPresenter;
    
    [SerializeField]
    private Text _text;

    [SerializeField]
    private Button _autoPlantButton;
    
    #endregion

    [SerializeField]
    private Sprite EnabledStateSprite, DisabledStateSprite, TurnedStateSprite;

    [SerializeField]
    private Image CloseImage;

    [SerializeField]
    private Image StrainImage;

    /// <summary>
    /// Mirrors whether the Turned look is applied. The three state methods set it, and a click
    /// reads it to pick the next state.
    /// </summary>
    private bool _autoplanting = false;
    private Action<bool> _onAutoplantingButtonClickAction;

    public AutoplantingState State { get; private set; }

    public PlantStrain CurrentStrain { get; set; }

    public void AddObserver(Action<bool> onAutoplantingButtonClickAction)
    {
        _onAutoplantingButtonClickAction = onAutoplantingButtonClickAction;

        if (_uiButtonPresenter != null)
        {
            _uiButtonPresenter.Command().Clicked += OnAutoplantingButtonClicked;
        }
    }

    public void RemoveObserver()
    {
        if (_uiButtonPresenter != null)
        {
            _uiButtonPresenter.Command().Clicked -= OnAutoplantingButtonClicked;
        }
    }

    public void SetState(AutoplantingState state)
    {
        switch (state)
        {
            case AutoplantingState.Enabled:
            {
                SetEnableState();
                break;
            }
            case AutoplantingState.Turned:
            {
                SetTurnState();
                break;
            }
            case AutoplantingState.Disabled:
            {
                SetDisableState();
                break;
            }
        }
        
        State = state;
    }

    private void SetEnableState()
    {
        StrainImage.gameObject.SetActive(false);
        CloseImage.gameObject.SetActive(false);
        _autoplanting = false;
        _autoPlantButton.interactable = true;
        _autoPlantButton.image.overrideSprite = EnabledStateSprite;
        _text.text = GameConstants.Autoplanting.EnabledButtonStateKey;
    }
    
    private void SetTurnState()
    {
        StrainImage.gameObject.SetActive(true);
        CloseImage.gameObject.SetActive(true);
        _autoplanting = true;
        _autoPlantButton.interactable = true;
        _autoPlantButton.image.overrideSprite = TurnedStateSprite;

        // Without a strain, the label and strain icon keep what they showed before, so set
        // CurrentStrain before switching to Turned.
        if (CurrentStrain != null)
        {
            _text.text = CurrentStrain.StrainName;
            StrainImage.overrideSprite = CurrentStrain.GetStrainIcon();
        }
    }
    
    private void SetDisableState()
    {
        StrainImage.gameObject.SetActive(false);
        CloseImage.gameObject.SetActive(false);
        _autoplanting = false;
        _autoPlantButton.interactable = false;
        _autoPlantButton.image.overrideSprite = DisabledStateSprite;
        _text.text = GameConstants.Autoplanting.DisabledButtonStateKey;
    }

    private void OnAutoplantingButtonClicked(ViewPresenter view)
    {
        if (State == AutoplantingState.Disabled)
        {
            return;
        }
        
        // With no observer registered, a click changes nothing, not even the look.
        if (_onAutoplantingButtonClickAction != null)
        {
            // Example: from Enabled, _autoplanting is false, so the button goes to Turned and the
            // observer receives true. Clicking again returns it to Enabled and sends false.
            var state = _autoplanting == false ? AutoplantingState.Turned : AutoplantingState.Enabled;
            SetState(state);
            _onAutoplantingButtonClickAction.Invoke(_autoplanting);
        }
    }
}
