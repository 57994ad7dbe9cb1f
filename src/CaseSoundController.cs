/*
 * Passes suitcase open, reverse and drop sound requests on to the DeadDropSoundController assigned
 * in the inspector, calling its methods of the same name.
 */
using UnityEngine;

public class CaseSoundController : MonoBehaviour
{          
    [SerializeField]
    protected DeadDropSoundController _soundController;

    public void PlayOpenBoxAudio()
    {
        _soundController.PlayOpenBoxAudio();
    }

    public void PlayBoxReverseAudio()
    {
        _soundController.PlayBoxReverseAudio();
    }

    public void PlayDropBoxAudio()
    {
        _soundController.PlayDropBoxAudio();
    }
}
