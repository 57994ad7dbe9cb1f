/*
 * Plays dead drop sounds through the global audio manager, looking up each key in the dead drop
 * audio settings at call time. Enabling the component plays the chimes key on the voice channel,
 * and disabling it stops that channel, so the chimes last exactly as long as the component is
 * enabled. One-shot effects go through the sound channel, reached by the card and case relays and
 * by direct calls.
 */
using Core.Audio;
using UnityEngine;

public class DeadDropSoundController : MonoBehaviour
{          
    private void OnEnable()
    {
        // The arguments true and 0.5 are passed to the voice channel as given.
        ViewController.Instance.AudioManager.VoiceChannel.Play(Game.Controller.StaticData.DeadDropData.Audio.ChimesLoopKey,true, 0.5f);
    }

    private void OnDisable()
    {
        ViewController.Instance.AudioManager.VoiceChannel.Stop(0.5f);
    }

    public void PlayOpenBoxAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.BoxOpenKey);
    }

    public void PlayBoxReverseAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.BoxReverseKey);
    }

    public void PlayCardOutAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.CardOutKey);
    }

    public void PlayCardReverseAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.CardReverseKey);
    }

    public void PlayDropBoxAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.DropBoxKey);
    }

    public void PlayOpenCardCommonAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.OpenCardCommonKey);
    }

    public void PlayOpenCardSpecialAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.OpenCardSpecialKey);
    }

    public void PlayOpenCardRareAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.OpenCardRareKey);
    }

    public void PlaySelectCardAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.SelectCardKey);
    }

    public void PlayStopCardAudio()
    {
        PlaySound(Game.Controller.StaticData.DeadDropData.Audio.StopCardKey);
    }

    public void StopAudio()
    {
        IAudioManager audioManager = ViewController.Instance.AudioManager;
        // Stops only the sound channel, so the voice-channel chimes keep playing.
        audioManager.SoundChannel.Stop(0);
    }

    public void PlayCommonClickAudio()
    {
        // Uses a fixed key instead of one from the audio settings.
        PlaySound("Click");
    }

    private void PlaySound(string soundKey)
    {
        IAudioManager audioManager = ViewController.Instance.AudioManager;
        audioManager.SoundChannel.Play(soundKey);
    }
}
