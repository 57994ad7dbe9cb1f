using Core.Data;

/// <summary>
/// A tutorial condition: started with the tutorial context, polled by Update until it holds, then
/// stopped.
/// </summary>
public interface IRule
{
    void Start(IDynamicContext context);

    bool Update();

    void Stop();
}
