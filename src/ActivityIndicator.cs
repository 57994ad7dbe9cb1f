using UnityEngine;

/// <summary>
/// A spinner: shown while something runs, it turns at a steady speed.
/// </summary>
public class ActivityIndicator : ViewPresenter
{
    [SerializeField] private float _degreesPerSecond = -360f;

    private void Update()
    {
        transform.Rotate(0f, 0f, _degreesPerSecond * Time.deltaTime);
    }
}
