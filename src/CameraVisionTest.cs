using System;
using UnityEngine;

/// <summary>
/// Tells whether the object is within the main camera's view, and raises an event each time that
/// changes.
/// </summary>
public class CameraVisionTest : MonoBehaviour
{
    /// <summary>
    /// Viewport margin, so objects just outside the screen still count as seen.
    /// </summary>
    [SerializeField]
    private float _margin = 0.1f;

    private bool _isObjectInCamera;

    public event Action<bool> OnObjectVisibilityChangedEvent;

    public bool IsObjectInCamera
    {
        get { return _isObjectInCamera; }
    }

    private void Awake()
    {
        _isObjectInCamera = TestVisibility();
    }

    private void Update()
    {
        bool isVisible = TestVisibility();
        if (isVisible == _isObjectInCamera)
            return;

        _isObjectInCamera = isVisible;
        if (OnObjectVisibilityChangedEvent != null)
        {
            OnObjectVisibilityChangedEvent(isVisible);
        }
    }

    private bool TestVisibility()
    {
        Camera camera = Camera.main;
        if (camera == null)
            return false;

        Vector3 point = camera.WorldToViewportPoint(transform.position);
        return point.x > -_margin && point.x < 1 + _margin && point.y > -_margin && point.y < 1 + _margin;
    }
}
