/*
 * Finds and caches the scene canvas whose GameObject is named "Canvas", plus its RectTransform, in
 * static fields shared by all callers.
 */
using UnityEngine;

public class CanvasFinder
{
    private static Canvas _mainCanvas;
    private static RectTransform _mainCanvasRectTransform;

    public static Canvas GetMainCanvas()
    {
        // The search runs again on each call until a match is found, and again after the cached
        // canvas is destroyed, since Unity's null check then reports true.
        if (_mainCanvas == null)
        {
            Canvas[] sceneCanvases = (Canvas[])Canvas.FindObjectsOfType(typeof(Canvas));
            for (int i = 0; i < sceneCanvases.Length; i++)
            {
                if (sceneCanvases[i].gameObject.name == "Canvas")
                {
                    _mainCanvas = sceneCanvases[i];
                    break;
                }
            }
        }

        return _mainCanvas;
    }
    public static RectTransform GetMainCanvasRectTransform()
    {
        if (_mainCanvasRectTransform == null)
        {
            _mainCanvasRectTransform = GetMainCanvas().GetComponent<RectTransform>();
        }

        return _mainCanvasRectTransform;
    }
}
