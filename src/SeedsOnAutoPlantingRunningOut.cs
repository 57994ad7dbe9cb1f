/*
 * Bus message carrying the time left before auto-planting runs out of seeds.
 */
using Core.Messaging;

public class SeedsOnAutoPlantingRunningOut : MessageBase {
  /// <summary>
  /// Read as a delay in seconds and truncated to whole seconds when scheduled.
  /// </summary>
  public float TimeLeft { get; set; }
  public SeedsOnAutoPlantingRunningOut (float timeLeft) {
    TimeLeft = timeLeft;
  }
}
