/// <summary>
/// Event object holding only its planter event type, freely settable.
/// </summary>
public class PlanterEvent
{
    public PlanterEventType Type { get; set; }
}
