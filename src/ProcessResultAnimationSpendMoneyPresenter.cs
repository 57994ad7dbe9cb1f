/*
 * Shows a "spend money" effect for an amount. Show stores the amount, takes the currency target's
 * world position, makes everything opaque and enters the idle state. Idle shows the labels and
 * image and moves the image onto the canvas at that position. Move slides it down while fading
 * image and labels together. Reset puts the image back under this object and hides everything.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProcessResultAnimationSpendMoneyPresenter : ProcessResultAnimation
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private UILabelPresenter _labelMinus;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private RectTransform _imageRectTransform;

    [SerializeField]
    private Color _imageColor;

    [SerializeField]
    private Color _textColor;

    [SerializeField]
    private RectTransform _destRectCurrency;

    private bool _isCompleted;

    protected override eProcessResultAnimationType GetAnimationType()
    {
        return eProcessResultAnimationType.SpendMoney;
    }

    public void Show(int value)
    {
        // Falls back to the image's own RectTransform when none is assigned.
        if (_imageRectTransform == null)
        {
            _imageRectTransform = _image.gameObject.GetComponent<RectTransform>();
        }
        _isCompleted = false;
        this._value = value;
        this._worldPosition = _destRectCurrency.position;
        base.transform.localScale = Vector3.one;
        _labelAmount.SetText(_value.ToString(), false);
        // Restores full opacity, since an earlier move fade may have left alpha at zero.
        OnAlphaChanged(1f);
        SetState(eState.Idle);
    }

    protected override void Reset()
    {
        base.Reset();
        _imageRectTransform.SetParent(_rectTransform);
        _labelAmount.Hide();
        _labelMinus.Hide();
        _image.enabled = false;
    }

    protected override void StateIdle()
    {
        base.StateIdle();
        LeanTween.cancel(_imageRectTransform.gameObject);
        _labelAmount.Show();
        _labelMinus.Show();
        _image.enabled = true;
        _imageRectTransform.SetParent(_canvasRect, true);
        _imageRectTransform.position = _worldPosition;
    }

    protected override void StateMove()
    {
        base.StateMove();
        LeanTween.cancel(_imageRectTransform.gameObject);
        // The drop is a fifth of the canvas height: a 1000-unit-tall canvas moves the image 200
        // units down.
        LeanTween.moveLocalY(_imageRectTransform.gameObject, _imageRectTransform.anchoredPosition.y - _canvasRect.sizeDelta.y * 0.2f, _animationTime).setOnComplete(OnMoveAnimationEnd);
        LeanTween.value(_imageRectTransform.gameObject, OnAlphaChanged, 1f, 0f, _animationTime).setEase(LeanTweenType.easeInOutQuad);
    }

    protected override void OnCompleted()
    {
        // Repeated completion calls do nothing after the first.
        if (_isCompleted)
        {
            return;
        }
        _isCompleted = true;
        LeanTween.cancel(_imageRectTransform.gameObject);
    }

    private void OnAlphaChanged(float alpha)
    {
        // Colors are value types, so the fields are changed and then reassigned to each target.
        _imageColor.a = alpha;
        _textColor.a = alpha;
        _image.color = _imageColor;
        _labelAmount.SetTextColor(_textColor);
        _labelMinus.SetTextColor(_textColor);
    }
}
