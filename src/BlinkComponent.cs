/*
 * Alternates the colours of all child SpriteRenderers between their saved originals and a darker
 * copy, switching every half period in a coroutine. StartBlinking snapshots the colours at that
 * moment, and StopBlinking ends the coroutine and restores the snapshots.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Makes the object's sprites blink between their own colour and a darker tint while it is
/// highlighted (a selected building or billboard).
/// </summary>
public class BlinkComponent : MonoBehaviour
{
    [SerializeField]
    private float _halfPeriod = 0.3f;

    /// <summary>
    /// Factor applied to red, green and blue when tinted; alpha is kept. Example: 0.7 turns (1,
    /// 0.5, 0.2) into (0.7, 0.35, 0.14).
    /// </summary>
    [SerializeField]
    private float _tint = 0.7f;

    private SpriteRenderer[] _renderers;
    private Color[] _colors;
    private Coroutine _blinking;

    public void StartBlinking()
    {
        // Stopping first restores the old colours before new ones are captured, so a tinted colour
        // is never saved as an original.
        StopBlinking();
        _renderers = GetComponentsInChildren<SpriteRenderer>();
        _colors = new Color[_renderers.Length];
        for (int i = 0; i < _renderers.Length; i++)
        {
            _colors[i] = _renderers[i].color;
        }
        _blinking = StartCoroutine(Blink_Async());
    }

    public void StopBlinking()
    {
        if (_blinking == null)
            return;

        StopCoroutine(_blinking);
        _blinking = null;
        SetTinted(false);
    }

    private IEnumerator Blink_Async()
    {
        bool tinted = false;
        while (true)
        {
            tinted = !tinted;
            SetTinted(tinted);
            yield return new WaitForSeconds(_halfPeriod);
        }
    }

    private void SetTinted(bool tinted)
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] == null)
                continue;

            Color color = _colors[i];
            if (tinted)
            {
                color = new Color(color.r * _tint, color.g * _tint, color.b * _tint, color.a);
            }
            _renderers[i].color = color;
        }
    }
}
