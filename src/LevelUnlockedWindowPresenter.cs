/*
 * Shows a level-unlocked banner that fades in, stays, drifts upward while fading out, and then
 * hides the window. Init records the text's starting position. Show resets the position and alpha
 * and restarts the animation coroutine, and Hide stops it. SetLevel only sets the text, so it can
 * be called before Show.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelUnlockedWindowPresenter : UIDataViewPresenter
{
    [SerializeField] private Text _levelUnlockedText;
    [SerializeField] private float _textFadeAnimationTime = 0.4f;
    [SerializeField] private float _textStayTime = 2;
    [SerializeField] private float _textPositionDeltaY = 1;
    
    private Vector3 _levelUnlockedTextPosition = Vector3.zero;

    public override void Init()
    {
        // Must run before Show; otherwise Show moves the text to the world origin.
        _levelUnlockedTextPosition = _levelUnlockedText.transform.position;
    }

    public override void Show()
    {
        base.Show();
        transform.SetAsLastSibling();

        _levelUnlockedText.transform.position = _levelUnlockedTextPosition;
        SetTextAlpha(0);
        
        // Cancelling first means a repeated Show restarts the sequence instead of running two at
        // once.
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        StartCoroutine(Animation_Async());
    }

    public override void Hide()
    {
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        // Alpha is zeroed before the base hide so the text is not left partly faded when hidden
        // mid-animation.
        SetTextAlpha(0);
        base.Hide();
    }

    /// <summary> Sets new level number to the text. Won't call Show.</summary>
    public void SetLevel(int level)
    {
        if (_levelUnlockedText != null)
        {
            _levelUnlockedText.text = string.Format("LEVEL {0} UNLOCKED!", level);
        }
        else
        {
            Logger.Error.Log(this, "Can't setLevel because _levelUnlockedText == null");
        }
    }

    /// <summary>
    /// With the default times the banner fades in for 0.4 s, holds for 2 s, then rises 1 unit while
    /// fading out over 0.4 s, about 2.8 s in total.
    /// </summary>
    private IEnumerator Animation_Async()
    {
        LeanTween.value(gameObject, SetTextAlpha, 0, 1, _textFadeAnimationTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_textFadeAnimationTime);
        
        yield return new WaitForSeconds(_textStayTime);
        LeanTween.moveY(_levelUnlockedText.gameObject, _levelUnlockedTextPosition.y + _textPositionDeltaY, _textFadeAnimationTime).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.value(gameObject, SetTextAlpha, 1, 0, _textFadeAnimationTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(_textFadeAnimationTime);

        Hide();
    }

    private void SetTextAlpha(float alpha)
    {
        Color c = _levelUnlockedText.color;
        c.a = alpha;
        _levelUnlockedText.color = c;
    }
}
