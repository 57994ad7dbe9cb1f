/// <summary>
/// A message with no payload; its type alone is the signal.
/// </summary>
public class ApplyActiveRewardMessage : Core.Messaging.MessageBase
{
}
