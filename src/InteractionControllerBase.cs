/*
 * No-op base for interaction controllers. Subclasses override only the callbacks they need, and
 * ContainsView reports false unless overridden.
 */
using InputSystem;

public class InteractionControllerBase : IInteractionController
{
    public virtual void Init(InteractiveComponent iComponent)
    {
    }

    public virtual void OnInteractionStarted()
    {
    }

    public virtual void OnInteractionEnded()
    {
    }

    public virtual void OnSimpleInteraction()
    {
    }

    public virtual void OnQuickInteraction()
    {
    }

    public virtual bool ContainsView(Gesture gesture)
    {
        return false;
    }
}
