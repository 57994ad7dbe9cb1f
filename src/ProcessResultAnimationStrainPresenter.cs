/*
 * Shows a spent strain as its icon with a "-value" label at an object's screen spot, then floats
 * it up while fading it out. Show resets the colour and completion flag, fills in the icon and
 * text and enters Idle. StateMove runs the rise and fade, and Reset puts the image back under its
 * own rect and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using PlantsModels;

public class ProcessResultAnimationStrainPresenter : ProcessResultAnimation
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private RectTransform _imageRectTransform;

    private PlantStrain _plantStrain;
    private Color _color;
    private bool _isCompleted;

    #region Overrides of ProcessResultAnimation

    protected override eProcessResultAnimationType GetAnimationType()
    {
        return eProcessResultAnimationType.Strain;
    }

    #endregion

    public void Show(Vector3 worldPosition, int value, PlantStrain plantStrain)
    {
        if (_imageRectTransform == null)
        {
            _imageRectTransform = _image.gameObject.GetComponent<RectTransform>();
        }
        
        _isCompleted = false;
        _color = Color.white;

        _value = value;
        _worldPosition = worldPosition;
        _plantStrain = plantStrain;
        
        transform.localScale = Vector3.one;
        _labelAmount.SetText("-" + _value.ToString(), false);
        _image.sprite = _plantStrain.GetStrainIcon();
        // Restores full opacity, since a previous use ended faded to 0.
        OnAlphaChanged(1);
        
        SetState(eState.Idle);
    }

    protected override void Reset()
    {
        base.Reset();

        _imageRectTransform.SetParent(_rectTransform);
        _labelAmount.Hide();
        _image.enabled = false;
    }
    
    #region States
    
    protected override void StateIdle()
    {
        base.StateIdle();

        LeanTween.cancel(_imageRectTransform.gameObject);

        _labelAmount.Show();
        _image.enabled = true;
        _imageRectTransform.SetParent(_canvasRect);
        
	        Vector2 worldObjectScreenPosition = Camera.main.WorldToViewportPoint(_worldPosition);
		      Vector2 sizeDelta = _canvasRect.sizeDelta;
        // Subtracting 0.5 from viewport coordinates gives an offset from the canvas centre.
        // Viewport y 0.25 on a canvas 1920 high places it 480 below the centre.
        _imageRectTransform.anchoredPosition = new Vector2(sizeDelta.x * (worldObjectScreenPosition.x - 0.5f), sizeDelta.y * (worldObjectScreenPosition.y - 0.5f));
    }
    
    protected override void StateMove()
    {
        base.StateMove();

        LeanTween.cancel(_imageRectTransform.gameObject);
        // Rises by 20% of canvas height, which is 384 units on a canvas 1920 high, over
        // _animationTime. Meanwhile the alpha tween below fades icon and label from 1 to 0 over
        // the same time.
        LeanTween.moveLocalY(_imageRectTransform.gameObject, _imageRectTransform.anchoredPosition.y + _canvasRect.sizeDelta.y * 0.2f, _animationTime).setOnComplete(OnMoveAnimationEnd);
        LeanTween.value(_imageRectTransform.gameObject, OnAlphaChanged, 1, 0, _animationTime).setEase(LeanTweenType.easeInOutQuad);
    }
    
    #endregion
    
    protected override void OnCompleted()
    {
        if (_isCompleted)
        {
            return;
        }

        _isCompleted = true;

        LeanTween.cancel(_imageRectTransform.gameObject);
    }

    #region Private

    private void OnAlphaChanged(float alpha)
    {
        // Uses the stored _color, so only alpha changes and the icon and label stay in step.
        _color.a = alpha;
        _image.color = _color;
        _labelAmount.SetTextColor(_color);
    }

    #endregion
}
