/*
 * Plays the "Click" sound on the ViewController singleton's audio sound channel.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public void PlayOnClickSound()
    {
        var channel = MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel;
        channel.Play("Click", false, 0f);
    }
}
