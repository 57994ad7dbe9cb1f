/*
 * Contract for a channel that plays audio from a key, playlist, clip or info, each call returning
 * a TrackListener.
 */
using UnityEngine;

namespace Core.Audio
{
    public interface IAudioChanel
    {
        TrackListener Play(string key, bool loop, float fadeInTime = 0);
        TrackListener Play(PlayList playList, bool loop, float fadeInTime = 0);
        TrackListener Play(AudioClip clip, bool loop, float fadeInTime = 0);
        /// <summary>
        /// Unlike the other overloads, this one takes no loop flag.
        /// </summary>
        TrackListener Play(AudioInfo info, float fadeInTime = 0);
        void Stop(float fadeOutTime = 0);
    }
}
