/// <summary>
/// Returns its current state as TState.
/// </summary>
public interface IStateOwner<TState>
{
    TState GetState();
}
