/*
 * Copies the main camera's orthographic size and near clip plane to this camera every frame,
 * keeping both cameras in step.
 */
using UnityEngine;

public class OverlayCameraBehaviour : MonoBehaviour
{
	[SerializeField]
	private Camera mainCamera;

	private Camera _attachedCamera;

	void Awake()
	{
		_attachedCamera = GetComponent<Camera>();
	}

	void Update()
	{
		_attachedCamera.orthographicSize = mainCamera.orthographicSize;
		_attachedCamera.nearClipPlane = mainCamera.nearClipPlane;
	}
}
