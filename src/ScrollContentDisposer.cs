/*
 * Remembers the content's local position on Awake and snaps back to it on each enable, so the
 * content reopens at its first offset.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ScrollContentDisposer : MonoBehaviour
{
    private RectTransform _rectTransform;
    private Vector3 _startPos;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _startPos = _rectTransform.localPosition;
    }

    private void OnEnable()
    {
        _rectTransform.localPosition = _startPos;
    }
}
