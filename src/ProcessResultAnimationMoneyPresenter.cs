/*
 * Shows earned money as a bobbing coin at the object's screen spot, with its amount. It then flies
 * the coin to the currency rect and adds the amount to the wallet. The image is reparented to the
 * canvas while animating and moved back under its own rect on Reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProcessResultAnimationMoneyPresenter : ProcessResultAnimation
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private Image _image;
    
    [SerializeField]
    private RectTransform _imageRectTransform;

    [SerializeField]
    private RectTransform _destRectCurrency;

    private bool _isCompleted;

    #region Overrides of ProcessResultAnimation

    protected override eProcessResultAnimationType GetAnimationType()
    {
        return eProcessResultAnimationType.Money;
    }

    #endregion

    public void Show(Vector3 worldPosition, int value)
    {
        if (_imageRectTransform == null)
        {
            _imageRectTransform = _image.gameObject.GetComponent<RectTransform>();
        }

        _isCompleted = false;
        _value = value;
        _worldPosition = worldPosition;

        transform.localScale = Vector3.one;
        _labelAmount.SetText(_value.ToString(), false);
        SetState(eState.Idle);
    }

    protected override void Reset()
    {
        base.Reset();

        _imageRectTransform.SetParent(_rectTransform);
        _labelAmount.Hide();
        _image.enabled = false;
    }

    protected override void StateIdle()
    {
        base.StateIdle();

        LeanTween.cancel(_imageRectTransform.gameObject);
        _labelAmount.Show();
        _image.enabled = true;
        _imageRectTransform.SetParent(_canvasRect);
        // Two past the currency rect's index, so when both are canvas children the coin draws
        // above it.
        _imageRectTransform.SetSiblingIndex(_destRectCurrency.GetSiblingIndex() + 2);
        
        Vector2 worldObjectScreenPosition = Camera.main.WorldToViewportPoint(_worldPosition);
        Vector2 sizeDelta = _canvasRect.sizeDelta;
        // Viewport coordinates run from 0 to 1, so subtracting 0.5 gives an offset from the canvas
        // centre. At viewport x 0.75 on a canvas 1080 wide, this is 270.
        _imageRectTransform.anchoredPosition = new Vector2(sizeDelta.x * (worldObjectScreenPosition.x - 0.5f), sizeDelta.y * (worldObjectScreenPosition.y - 0.5f));
        
        // Bobs up and back by 2% of canvas height, which is 38.4 units on a canvas 1920 high,
        // until StateMove cancels it.
        LeanTween.moveLocalY(_imageRectTransform.gameObject, _imageRectTransform.anchoredPosition.y + sizeDelta.y * 0.02f, _pingPongTime).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong();
    }

    protected override void StateMove()
    {
        base.StateMove();
        
        LeanTween.cancel(_imageRectTransform.gameObject);
        LeanTween.move(_imageRectTransform.gameObject, _destRectCurrency.position, _animationTime).setOnComplete(OnMoveAnimationEnd);
    }
    
    protected override void OnCompleted()
    {
        // Ensures the amount is added to the wallet only once per Show, even if OnCompleted is
        // reached again.
        if (_isCompleted)
        {
            return;
        }

        _isCompleted = true;
        
        LeanTween.cancel(_imageRectTransform.gameObject);
        Game.Controller.User.Wallet.Add(_value);
    }
}
