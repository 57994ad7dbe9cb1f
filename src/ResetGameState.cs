/*
 * Clears the avatar sprite cache and the current game state, then hands control back to the Init
 * state.
 */
using StateMachineNameSpace;
using CoreLoop;

public class ResetGameState : State
{
    public ResetGameState(StateMachine machine) : base(machine)
    {
        _name = StateName.ResetGame.ToString();
    }

    public override void Start()
    {
        HumanAvatarSpriteFactory.ClearCache();
        GameState.ResetCurrent();
        _stateMachine.GoToState(StateName.Init.ToString());
    }

    public override void End()
    {

    }
}
