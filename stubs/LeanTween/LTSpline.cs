// Stand-in for LeanTween: a Catmull-Rom path through the given points, the first and last being control points only.
using UnityEngine;

public class LTSpline
{
    private readonly Vector3[] _points;

    public LTSpline(Vector3[] points)
    {
        _points = points;
    }

    public Vector3 point(float ratio)
    {
        var sections = _points.Length - 3;
        var scaled = System.Math.Min(System.Math.Max(ratio, 0f), 1f) * sections;
        var index = System.Math.Min((int)scaled, sections - 1);
        var u = scaled - index;
        var a = _points[index];
        var b = _points[index + 1];
        var c = _points[index + 2];
        var d = _points[index + 3];
        return ((b * 3f - a - c * 3f + d) * (u * u * u) + (a * 2f - b * 5f + c * 4f - d) * (u * u) + (c - a) * u + b * 2f) * 0.5f;
    }
}
