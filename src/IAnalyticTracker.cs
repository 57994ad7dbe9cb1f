using System.Collections.Generic;

/// <summary>
/// An analytics service that events are sent to.
/// </summary>
public interface IAnalyticTracker
{
    void Init();

    void LogEvent(string eventName, Dictionary<string, string> parameters);
}
