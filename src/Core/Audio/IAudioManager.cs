/*
 * Access to the game's four audio channels: sound, voice, music and noise.
 */
namespace Core.Audio
{
    public interface IAudioManager
    {
        IAudioChannel SoundChannel { get; }

        IAudioChannel VoiceChannel { get; }

        IAudioChannel MusicChannel { get; }

        IAudioChannel NoiseChannel { get; }
    }
}
