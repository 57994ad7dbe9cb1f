/*
 * Event data that pairs a track's audio info with its track listener; both are fixed at
 * construction.
 */
using System;

namespace Core.Audio
{
    public class TrackEventArgs : EventArgs
    {
        public TrackEventArgs(AudioInfo track, TrackListener trackListener)
        {
            Track = track;
            TrackListener = trackListener;
        }

        public AudioInfo Track { get; private set; }

        public TrackListener TrackListener { get; private set; }
    }
}
