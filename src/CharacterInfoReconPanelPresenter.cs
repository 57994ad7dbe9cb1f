/*
 * Shows recon controls for one character, choosing between a return button and a back-to-recon
 * button from the human's post and current recon state. UpdateHuman stores the human, subscribes
 * to its post's Changed event and refreshes at once, and every later post change reruns that
 * refresh. Show hooks up the button clicks, and Hide removes them, drops the post subscription and
 * clears the human. Clicks either ask the resolved IEmployeesController to send the human on recon
 * or drive the human's CrewReconBehaviour directly.
 */
using DependecyInjection;
using GameRolesBehaviourSystem;
using UnityEngine;

public class CharacterInfoReconPanelPresenter : UIDataViewPresenter
{
    /// <summary>
    /// Display modes applied by SetState; only Return and BackToRecon make a button visible.
    /// </summary>
    public enum State
    {
        None,
        StartRecon,
        Return,
        BackToRecon
    }

    [SerializeField]
    [Header("Buttons")]
    private UIButtonPresenter _returnButton;

    [SerializeField]
    private UIButtonPresenter _backToReconButton;

    private IHuman _human;

    public override void Init()
    {
        base.Init();

        SetState(State.None);
    }

    public override void Show()
    {
        base.Show();

        SubscribeButtons();
    }

    public override void Hide()
    {
        UnsubscribeButtons();

        // Unsubscribing before clearing the reference stops later post changes on this human from
        // refreshing a hidden panel.
        if (_human != null)
        {
            _human.Post.Changed -= UpdateHumanPost;
        }
        _human = null;

        base.Hide();
    }

    public void UpdateHuman(IHuman human)
    {
        _human = human;

        // Removing before adding leaves exactly one handler when the same human is passed in
        // again.
        _human.Post.Changed -= UpdateHumanPost;
        _human.Post.Changed += UpdateHumanPost;

        UpdateHumanPost();
    }

    /// <summary>
    /// Example mapping: post Recon with behaviour Returning gives BackToRecon, any other recon
    /// state gives Return, Crew or Staff gives StartRecon, and any other post gives None.
    /// </summary>
    private void UpdateHumanPost()
    {
        if (_human == null)
        {
            return;
        }

        switch (_human.Post.Value)
        {
            case HumanCharacteristic.Post.Recon:
            {
                CrewReconBehaviour crewReconBehaviour = _human.Behaviour as CrewReconBehaviour;
                // When the behaviour is not a CrewReconBehaviour, the buttons keep whatever state
                // they already had.
                if (crewReconBehaviour != null)
                {
                    if (crewReconBehaviour.TheState.Value == CrewReconBehaviour.ReconStates.Returning)
                    {
                        SetState(State.BackToRecon);
                    }
                    else
                    {
                        SetState(State.Return);
                    }
                }
            }
            break;
            case HumanCharacteristic.Post.Crew:
            case HumanCharacteristic.Post.Staff:
            {
                SetState(State.StartRecon);
            }
            break;
            default:
                SetState(State.None);
                break;
        }
    }

    private void TrySendHumanToRecon(ReconTypes type)
    {
        if (_human == null)
        {
            return;
        }

        // The controller is resolved on every call rather than cached in a field.
        IEmployeesController employeesController = DependencyResolver<IEmployeesController>.Resolve();
        employeesController.ToRecon(_human.Id, type);
    }

    private void TryReturnHuman()
    {
        if (_human == null)
        {
            return;
        }

        CrewReconBehaviour crewReconBehaviour = _human.Behaviour as CrewReconBehaviour;
        // Return is only requested while not already returning, matching when the return button is
        // shown.
        if (crewReconBehaviour.TheState.Value != CrewReconBehaviour.ReconStates.Returning)
        {
            crewReconBehaviour.Return();
        }
    }

    private void TryBackHumanToRecon()
    {
        if (_human == null)
        {
            return;
        }

        CrewReconBehaviour crewReconBehaviour = _human.Behaviour as CrewReconBehaviour;
        // CancelReturn is only called while returning, the only state in which the back-to-recon
        // button is shown.
        if (crewReconBehaviour.TheState.Value == CrewReconBehaviour.ReconStates.Returning)
        {
            crewReconBehaviour.CancelReturn();
        }
    }

    private void SetState(State state)
    {
        // Both buttons are hidden first so that at most one is visible; StartRecon and None
        // therefore leave both hidden.
        SetButtonsActive(false, _returnButton, _backToReconButton);
        switch (state)
        {
            case State.StartRecon:
                break;
            case State.Return:
                SetButtonsActive(true, _returnButton);
                break;
            case State.BackToRecon:
                SetButtonsActive(true, _backToReconButton);
                break;
        }
    }

    private void OnExploringReconButtonClicked(ViewPresenter button)
    {
        TrySendHumanToRecon(ReconTypes.Exploring);
    }

    private void OnIntimidateReconButtonClicked(ViewPresenter button)
    {
        TrySendHumanToRecon(ReconTypes.Intimidate);
    }

    private void OnReturnButtonClicked(ViewPresenter button)
    {
        TryReturnHuman();
    }

    private void OnBackToReconButtonClicked(ViewPresenter button)
    {
        TryBackHumanToRecon();
    }

    private void SubscribeButtons()
    {
        _returnButton.Command().Clicked += OnReturnButtonClicked;
        _backToReconButton.Command().Clicked += OnBackToReconButtonClicked;
    }

    private void UnsubscribeButtons()
    {
        _returnButton.Command().Clicked -= OnReturnButtonClicked;
        _backToReconButton.Command().Clicked -= OnBackToReconButtonClicked;
    }

    /// <summary>
    /// The params array lets SetState switch one or both buttons in a single call.
    /// </summary>
    private void SetButtonsActive(bool active, params UIButtonPresenter[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActive(active);
        }
    }
}
