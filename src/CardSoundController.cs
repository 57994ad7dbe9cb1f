/*
 * Passes card animation sound requests on to one shared DeadDropSoundController, calling its
 * method of the same name, so a card view never reaches the audio manager itself.
 */
using UnityEngine;

public class CardSoundController : MonoBehaviour
{          
    /// <summary>
    /// Must be assigned in the inspector, because every method calls through this field without
    /// checking it.
    /// </summary>
    [SerializeField]
    protected DeadDropSoundController _soundController;

    public void PlayCardReverseAudio()
    {
        _soundController.PlayCardReverseAudio();
    }

    public void PlayCardOutAudio()
    {
        _soundController.PlayCardOutAudio();
    }

    public void PlayOpenCardCommonAudio()
    {
        _soundController.PlayOpenCardCommonAudio();
    }

    public void PlayOpenCardSpecialAudio()
    {
        _soundController.PlayOpenCardSpecialAudio();
    }

    public void PlayOpenCardRareAudio()
    {
        _soundController.PlayOpenCardRareAudio();
    }
}
