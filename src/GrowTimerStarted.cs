/*
 * Bus message saying a grow timer was started (true) or stopped (false).
 */
using Core.Messaging;

public class GrowTimerStarted : MessageBase {
  public SystemDateTimer Timer { get; set; }
  public bool IsStarted { get; set; }
  
  public GrowTimerStarted (SystemDateTimer timer, bool state) {
    Timer = timer;
    IsStarted = state;
  }
}
