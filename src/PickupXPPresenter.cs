/*
 * Animates an XP reward: the icon drops along an arc from the source, and on pickup flies to the
 * XP destination rect while a "+XP" label rises on the canvas. Unlike the seed and harvest
 * pickups, OnShowing switches straight into the Drop state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupXPPresenter : PickupPresenter<PickupXP>
{
    [SerializeField]
    private UILabelPresenter _labelAmount;

    [SerializeField]
    private RectTransform _destRectXP;

    #region PickupPresenter implementation

    protected override ePickupType GetPickupType()
    {
        return ePickupType.XP;
    }

    protected override LTSpline GetDropPathSpline()
    {
        return new LTSpline(new[]
            {
                _worldPosition + new Vector3(0, 0, 0),
                _worldPosition + new Vector3(0,0,0),
                _worldPosition + new Vector3(1.5f, 2f, 1.5f),
                _worldPosition + new Vector3(3, -6f, 3f),
                _worldPosition + new Vector3(3, -6f, 3f),
            });
    }

    protected override void OnShowing(Vector3 offset)
    {
        _value = Target.XP;
        _worldPosition = Target.Source.Position.Value + offset;
        _labelAmount.SetText("+" + _value, false);
        SetState(eState.Drop);
    }
    
    protected override void Reset()
    {
        base.Reset();
        _labelAmount.Hide();
    }

    protected override void PickUp()
    {
        LeanTween.cancel(_button.gameObject);
        
        _labelAmount.transform.localPosition = _btnRectTransform.localPosition;
        _labelAmount.Show();
        
        _btnRectTransform.SetParent(_canvasRect);
        // Two past the destination's index, so when both sit under the canvas the flying icon
        // draws above the XP destination.
        _btnRectTransform.SetSiblingIndex(_destRectXP.GetSiblingIndex() + 2);
        LeanTween.move(_button.gameObject, _destRectXP.position, _pickupAnimationTime).setOnComplete(OnCompleted);
        // The flight ends in OnCompleted after _pickupAnimationTime; the label rise takes twice as
        // long before OnEndPickUp.
        LeanTween.moveLocalY(_labelAmount.gameObject, _canvasRect.sizeDelta.y * 0.2f, _pickupAnimationTime*2).setOnComplete(OnEndPickUp);
    }
    #endregion
}
