/// <summary>
/// A message with no payload; its type alone is the signal.
/// </summary>
public class GamePauseMessage : Core.Messaging.MessageBase
{
}
