/*
 * Animates a harvest reward: the icon drops from the offset source position, and on pickup flies
 * toward the target's position while a "+amount" label rises on the canvas. It then fades out and
 * returns to its starting setup. OnShowing fills the positions and amount, PickUp runs the flight,
 * and OnEndPickUp reports completion and starts the fade. Reset undoes the label reparenting and
 * the colour change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupHarvestPresenter : PickupPresenter<PickupHarvest>
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private RectTransform _labelRectTransform;
    
    private Vector3 _targetPosition;
    
    [SerializeField]
    private float _fadeOutTime = 0.5f;

    #region PickupPresenter implementation

    protected override ePickupType GetPickupType()
    {
        return ePickupType.Harvest;
    }

    /// <summary>
    /// The repeated first and last points serve as LTSpline's outer control handles. The three
    /// equal inner points make the drop a straight move of (-2, -3, -1) from the start.
    /// </summary>
    protected override LTSpline GetDropPathSpline()
    {
        return new LTSpline(new[]
            {
                _worldPosition + new Vector3(0, 0, 0),
                _worldPosition + new Vector3(0, 0, 0),
                _worldPosition + new Vector3(-2f, -3f, -1f),
                _worldPosition + new Vector3(-2f, -3f, -1f),
                _worldPosition + new Vector3(-2f, -3f, -1f),
            });
    }

    protected override void OnShowing(Vector3 offset)
    {
        _targetPosition = Target.Target.Position.Value;
        _worldPosition = Target.Source.Position.Value + offset;
        _value = Target.Harvest.Amount;
        _labelAmount.SetText("+" + _value, false);
    }
    
    protected override void Reset()
    {
        base.Reset();

        LeanTween.cancel(_labelAmount.gameObject);
        _labelAmount.Hide();
        _labelRectTransform.SetParent(transform);
        _labelAmount.transform.localPosition = Vector3.zero;
        _image.color = Color.white;
    }

    protected override void PickUp()
    {
        LeanTween.cancel(gameObject);
        
        _labelAmount.transform.localPosition = _button.transform.localPosition;
        _labelAmount.Show();
        _labelRectTransform.SetParent(_canvasRect);
        
        LeanTween.moveLocalY(_labelAmount.gameObject, _canvasRect.sizeDelta.y * 0.2f, _pickupAnimationTime * 2);
        
        // The tween moves nothing itself: it rewrites _worldPosition every frame from source to
        // target, then calls OnEndPickUp.
        LeanTween.value(_button.gameObject, _worldPosition, _targetPosition, _pickupAnimationTime)
                .setOnUpdate((Vector3 val) =>
            {
                _worldPosition = val;
            })
                .setOnComplete(OnEndPickUp);
    }

    protected override void OnEndPickUp()
    {
        OnCompleted();

        // Fades only the image alpha and keeps its colour; Reset on completion restores opaque
        // white for the next use.
        LeanTween.value(_button.gameObject, _image.color.a, 0, _fadeOutTime)
            .setOnUpdate((float v) => _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, v))
            .setOnComplete(Reset);
    }

    #endregion
}
