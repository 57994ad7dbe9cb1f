using System;

namespace Core.Audio
{
    /// <summary>
    /// Handed back by a channel's Play; OnFinish runs when the track has played to its end.
    /// </summary>
    public class TrackListener
    {
        public Action OnFinish;
    }
}
