using InputSystem;

/// <summary>
/// What an InteractiveComponent does with the gestures that hit its object.
/// </summary>
public interface IInteractionController
{
    void Init(InteractiveComponent iComponent);
    void OnInteractionStarted();
    void OnInteractionEnded();
    void OnSimpleInteraction();
    void OnQuickInteraction();
}
