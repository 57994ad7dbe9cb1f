/// <summary>
/// A controller is initialised from its saved state (and the data it needs), hands its state back
/// for saving and is de-initialised when the game is torn down.
/// </summary>
public interface IController<TState> : IDeInitializable, IStateOwner<TState>
{
    void Init(TState state);
}

public interface IController<TState, T1> : IDeInitializable, IStateOwner<TState>
{
    void Init(TState state, T1 arg1);
}

public interface IController<TState, T1, T2> : IDeInitializable, IStateOwner<TState>
{
    void Init(TState state, T1 arg1, T2 arg2);
}

public interface IController<TState, T1, T2, T3> : IDeInitializable, IStateOwner<TState>
{
    void Init(TState state, T1 arg1, T2 arg2, T3 arg3);
}
