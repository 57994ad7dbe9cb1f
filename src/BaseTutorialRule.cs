using Core.Data;


/// <summary>
/// Start stores Context before OnStart, so subclasses can use it there. Update returns true when
/// the rule is met.
/// </summary>
public abstract class BaseTutorialRule : IRule
{
    public string Id { get; set; }

    public IDynamicContext Context { get; private set; }

    public void Start(IDynamicContext context)
    {
        Context = context;
        OnStart();
    }


    public void Stop()
    {
        OnStop();
    }

    protected virtual void OnStart() { }

    protected virtual void OnStop() { }

    /// <summary>
    /// Maybe useful to subscribe to events here and return false in update.
    /// to don't miss an event.
    /// </summary>
    /// <returns><c>true</c> if this instance update; otherwise, <c>false</c>.</returns>
    public abstract bool Update();
}


/// <summary>
/// Update always returns true. As a start rule the scene triggers on the first tick; as a skip rule
/// it is skipped.
/// </summary>
public sealed class EmptyRule : BaseTutorialRule
{
    public override bool Update()
    {
        return true;
    }
}
