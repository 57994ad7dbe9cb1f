using UnityEngine;

/// <summary>
/// Renders what its own camera sees (a human, an outfit, a plant) into that camera's target
/// texture on request.
/// </summary>
public class CameraRendererHelper : MonoBehaviour
{
    [SerializeField]
    private Camera _camera;

    public void ExecuteRender()
    {
        if (_camera == null)
        {
            _camera = GetComponentInChildren<Camera>();
        }

        if (_camera != null)
        {
            _camera.Render();
        }
    }
}
