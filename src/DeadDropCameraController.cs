/*
 * Sets this camera's viewport to the area RectT covers on screen. RectT's corners are taken to
 * world space, then to the main canvas camera's viewport coordinates.
 */
using UnityEngine;

public class DeadDropCameraController : MonoBehaviour
{
	public RectTransform RectT;

	private Camera _cam;

	private void Awake()
	{
		_cam = GetComponent<Camera>();
		CalculateViewPort();
	}

	private void CalculateViewPort()
	{
		Canvas mainCanvas = CanvasFinder.GetMainCanvas();
		Camera uiCam = mainCanvas.worldCamera;
		Rect rect = RectT.rect;
		rect.min = RectT.TransformPoint(rect.min);
		rect.max = RectT.TransformPoint(rect.max);

		rect.min = uiCam.WorldToViewportPoint(rect.min);
		rect.max = uiCam.WorldToViewportPoint(rect.max);

		_cam.rect = rect;
	}
}
