/// <summary>
/// Carries no data, so the message signals by its type alone.
/// </summary>
public class TutorialFinishMessage : Core.Messaging.MessageBase
{
}
