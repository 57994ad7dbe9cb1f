using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// Puts the rect over the screen point of a world position on an overlay canvas, where canvas
    /// positions are screen pixels. The offset is in canvas units.
    /// </summary>
    public static void SetWorldPosition(this RectTransform rectTransform, Vector3 worldPosition, Camera camera, Canvas canvas,
        Vector2 offset = default(Vector2), float angle = 0f)
    {
        var screenPoint = camera.WorldToScreenPoint(worldPosition);
        var scaledOffset = offset * canvas.scaleFactor;
        rectTransform.position = new Vector3(screenPoint.x + scaledOffset.x, screenPoint.y + scaledOffset.y, 0f);
        rectTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>
    /// Puts the rect over the centre of another UI element, moved by the offset in that element's
    /// units.
    /// </summary>
    public static void SetUIPosition(this RectTransform rectTransform, RectTransform target, Canvas canvas,
        Vector2 offset = default(Vector2), float angle = 0f, float scale = 1f)
    {
        rectTransform.position = target.TransformPoint((Vector3)(target.rect.center + offset));
        rectTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
        rectTransform.localScale = Vector3.one * scale;
    }
}
