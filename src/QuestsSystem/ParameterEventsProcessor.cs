/*
 * Base for processors that a quest starts and stops, with a running flag.
 */
namespace QuestsSystem
{
  public abstract class ParameterEventsProcessor
  {
    public bool IsRunning { get; protected set; }
    
    public abstract void StartProcessing();
    public abstract void StopProcessing();
  }
}
