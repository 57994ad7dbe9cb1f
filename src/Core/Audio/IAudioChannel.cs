/*
 * One audio output: its source, playback by key with a fade-in, and a stop with a fade-out.
 */
using UnityEngine;

namespace Core.Audio
{
    public interface IAudioChannel
    {
        AudioSource Source { get; }

        TrackListener Play(string key, bool looped = false, float fadeInTime = 0);

        void Stop(float fadeOutTime = 0);
    }
}
