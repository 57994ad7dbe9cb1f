/*
 * Shows an emoji for a human through an EmojiController created in Init, and can hide it again
 * after a delay using a coroutine on this component.
 */
using System.Collections;
using UnityEngine;

public class HumanEmotionComponent : BehaviourPresenter<HumanPresenter>
{
    public HumanEmotionComponent()
    {
    }

    private bool _isEmotionShowed;
    private EmojiController _emojiController;
    private HumanPresenter _humanPresenter;

    /// <summary>
    /// The default MaxValue, or any time of zero or less, leaves the emoji up until HideEmotion is
    /// called.
    /// </summary>
    public void ShowEmotion(HumanEmotionInfo data, float time = float.MaxValue)
    {
        if (_isEmotionShowed)
        {
            HideEmotionOnHuman();
        }

        // Cancels a pending hide from an earlier call so it cannot remove the emoji shown now.
        StopAllCoroutines();
        ShowEmotionOnHuman(data);

        // Coroutines cannot start on an inactive object, so there the emoji shows without a timer.
        if (time > 0 && (time != float.MaxValue) && gameObject.activeInHierarchy)
        {
            StartCoroutine(HideEmotionCoroutine(time));
        }

        _isEmotionShowed = true;
    }

    public void ShowEmotion(HumanEmotionInfo data, Sprite additionalData, float time = float.MaxValue)
    {
        if (_isEmotionShowed)
        {
            HideEmotionOnHuman();
        }

        StopAllCoroutines();
        ShowEmotionOnHuman(data, additionalData);

        if (time > 0 && (time != float.MaxValue) && gameObject.activeInHierarchy)
        {
            StartCoroutine(HideEmotionCoroutine(time));
        }

        _isEmotionShowed = true;
    }

    public void HideEmotion(float hideWithDelay = 0)
    {
        // A delayed hide adds a coroutine without cancelling others; an inactive object or a delay
        // of zero or less hides at once.
        if (hideWithDelay > 0 && gameObject.activeInHierarchy)
        {
            StartCoroutine(HideEmotionCoroutine(hideWithDelay));
        }
        else
        {
            HideEmotionOnHuman();
        }
    }

    private IEnumerator HideEmotionCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        HideEmotionOnHuman();
    }

    private void ShowEmotionOnHuman(HumanEmotionInfo data)
    {
        var sprite = _emojiController.GetSprite(data.SpriteName, data.GroupName);
        var emoji = _emojiController.GetEmojiPresenter(_humanPresenter);
        emoji.ShowEmoji(_humanPresenter.transform, sprite, data.OnTheRight, data.OnTheTop);

        _isEmotionShowed = true;
    }

    private void ShowEmotionOnHuman(HumanEmotionInfo data, Sprite additionalData)
    {
        var sprite = _emojiController.GetSprite(data.SpriteName, data.GroupName);
        var emoji = _emojiController.GetEmojiPresenter(_humanPresenter);
        emoji.ShowEmoji(_humanPresenter.transform, sprite, additionalData, data.OnTheRight, data.OnTheTop);

        _isEmotionShowed = true;
    }

    private void HideEmotionOnHuman()
    {
        _emojiController.HideEmojiPresenter();
        _isEmotionShowed = false;
    }

    public override int LinkPriority { get { return 6; } }

    public override void Init(HumanPresenter humanPresenter)
    {
        _humanPresenter = humanPresenter;
        _emojiController = new EmojiController();
    }
}
