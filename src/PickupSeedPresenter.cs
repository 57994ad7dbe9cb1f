/*
 * Animates a seed reward: the icon drops along an arc from the source, and on pickup both the icon
 * and a "+count" label rise on the canvas while the icon fades out. OnShowing sets the count and
 * start position, PickUp runs the rise, and Reset hides the label and restores the image colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupSeedPresenter : PickupPresenter<PickupSeed>
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private RectTransform _labelRectTransform;

    [SerializeField]
    private Image _image;

    #region PickupPresenter implementation

    protected override ePickupType GetPickupType()
    {
        return ePickupType.Seed;
    }

    protected override LTSpline GetDropPathSpline()
    {
        // Arcs up to (-1.5, 2, -1.5) and down to (-3, -1, -3) from the start; the doubled end
        // points are LTSpline control handles.
        return new LTSpline(new[]
            {
                _worldPosition + new Vector3(0, 0, 0),
                _worldPosition + new Vector3(0,0,0),
                _worldPosition + new Vector3(-1.5f, 2f, -1.5f),
                _worldPosition + new Vector3(-3f,-1f,-3),
                _worldPosition + new Vector3(-3f,-1f,-3),
            });
    }

    protected override void OnShowing(Vector3 offset)
    {
        _value = Target.Count;
        _worldPosition = Target.Source.Position.Value + offset;
        _labelAmount.SetText("+" + _value, false);
    }
    
    protected override void Reset()
    {
        base.Reset();
        
        _labelAmount.Hide();
        _labelRectTransform.SetParent(transform);
        _labelAmount.transform.localPosition = Vector3.zero;
        _image.color = Color.white;
    }
  
    protected override void PickUp()
    {
        LeanTween.cancel(_button.gameObject);

        // Puts the label at the button's right edge: a button 80 wide shifts it 40 to the right of
        // the button's position.
        _labelAmount.transform.localPosition = _btnRectTransform.localPosition + new Vector3(_btnRectTransform.sizeDelta.x/2, 0, 0);
        _labelAmount.Show();
        _labelRectTransform.SetParent(_canvasRect);
        LeanTween.moveLocalY(_labelAmount.gameObject, _canvasRect.sizeDelta.y * 0.2f, _pickupAnimationTime * 2).setOnComplete(OnEndPickUp);
        
        _btnRectTransform.SetParent(_canvasRect);
        LeanTween.alpha(_btnRectTransform, 0, _pickupAnimationTime*2);
        // The icon rise takes half as long as the label's, so OnCompleted fires midway and
        // OnEndPickUp fires when the label stops.
        LeanTween.moveLocalY(_button.gameObject, _canvasRect.sizeDelta.y * 0.2f, _pickupAnimationTime).setOnComplete(OnCompleted);
    }
    #endregion
}
