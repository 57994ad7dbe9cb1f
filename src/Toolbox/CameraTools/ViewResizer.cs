/*
 * Sets an orthographic camera's half-height so that targetWidth pixels of art at pixelsPerUnit
 * span the screen width.
 */
namespace Toolbox.CameraTools
{
    using UnityEngine;

    public static class ViewResizer
    {
        public static void Resize(Camera camera, int targetWidth, int pixelsPerUnit)
        {
            float coefficient = targetWidth / (float)Screen.width;

            // With a 1920x1080 screen, targetWidth 960 and 100 pixels per unit, the coefficient is
            // 0.5 and the size is 1080 / 2 / 100 * 0.5 = 2.7.
            camera.orthographicSize = (Screen.height / 2f / pixelsPerUnit) * coefficient;
        }
    }
}
