/*
 * Mirrors a Toggle's state onto two object lists. Objects in onGameObjets are active only while
 * the toggle is on, and those in offGameObjets only while it is off. Start applies the toggle's
 * initial value without playing any sound.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees a Toggle on this object, though _toggle may point to any Toggle set in the inspector.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ToggleGameObjectsSwitch : MonoBehaviour
{
    public enum ToggleSwitchSoundType
    {
        None = 0,
        Reverse2 = 1,
        Reverse3 = 2,
    }
    
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private ToggleSwitchSoundType _soundType;    
    public GameObject[] offGameObjets;
    public GameObject[] onGameObjets;

    private void Start()
    {
        Toggle(_toggle.isOn);
    }

    /// <summary>
    /// Turning the toggle on plays a click and then the configured transition sound; turning it off
    /// plays nothing.
    /// </summary>
    public void ToggleValueChanged(bool isActive)
    {
        Toggle(isActive);
        if (isActive)
        {
            MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Click", false, 0);
            PlayTransitionSfx();
        }
    }

    private void Toggle(bool isActive)
    {
        for (var i = 0; i < offGameObjets.Length; i++)
            offGameObjets[i].SetActive(!isActive);

        for (var i = 0; i < onGameObjets.Length; i++)
            onGameObjets[i].SetActive(isActive);
    }

    private void PlayTransitionSfx()
    {
        // Reverse3 plays the clip named Card_Reverse; None plays nothing.
        switch (_soundType)
        {
            case ToggleSwitchSoundType.Reverse2:
                MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Reverse2", false, 0);
            break;
            case ToggleSwitchSoundType.Reverse3:
                MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Card_Reverse", false, 0);
            break;
            default:
            break;
        }
    }
}
