/// <summary>
/// A behaviour view for one controller type; Init(controller) keeps it as Controller and then runs
/// the view's own Init.
/// </summary>
public abstract class BuildingBehaviourPresenter<T> : BuildingBehaviourPresenter where T : class, IBuildingBehaviourController
{
    public T Controller { get; private set; }

    public override IBuildingBehaviourController BaseController
    {
        get { return Controller; }
    }

    public override void Init(IBuildingBehaviourController controller)
    {
        Controller = controller as T;
        if (Controller == null)
        {
            Logger.Error.LogFormat(this, "{0} needs a {1}, got {2}", GetType().Name, typeof(T).Name, controller);
            return;
        }

        Init();
    }

    protected abstract void Init();
}
