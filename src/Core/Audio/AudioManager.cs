using Core.Data;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// The four channels of the game, children of the parent object; clips are looked up by key in
    /// the given context.
    /// </summary>
    public class AudioManager : IAudioManager
    {
        public AudioManager(GameObject parent, IDynamicContext context)
        {
            SoundChannel = AudioChannel.Create("SoundChannel", parent, context);
            VoiceChannel = AudioChannel.Create("VoiceChannel", parent, context);
            MusicChannel = AudioChannel.Create("MusicChannel", parent, context);
            NoiseChannel = AudioChannel.Create("NoiseChannel", parent, context);
        }

        public IAudioChannel SoundChannel { get; private set; }

        public IAudioChannel VoiceChannel { get; private set; }

        public IAudioChannel MusicChannel { get; private set; }

        public IAudioChannel NoiseChannel { get; private set; }
    }
}
