/*
 * Names of the game states; SetState passes a member's name as the state key.
 */
namespace CoreLoop
{
    public enum StateName
    {
        Init,
        InGame,
        ResetGame
    }
}
