using System.Collections;
using UnityEngine;

/// <summary>
/// Standard Shader Customization Script
/// </summary>
[RequireComponent(typeof(Renderer))]
public class StandartShaderCustomization : MonoBehaviour
{
    /// <summary>
    /// Base color
    /// </summary>
    [SerializeField]
    private Color _baseColor;

    /// <summary>
    /// The brightest color that an object will be colored
    /// </summary>
    [SerializeField]
    private Color _intermediateColor;

    /// <summary>
    /// The entire time during which an object will be colored
    /// </summary>
    [SerializeField]
    private float _timeDuration;

    /// <summary>
    /// Object Rendering Component
    /// </summary>
    [SerializeField]
    private Renderer _renderer;
    
    /// <summary>
    /// Reference to all object materials
    /// </summary>
    private Material[] _materials;

    /// <summary>
    /// The time after which the animation of the color change will begin
    /// </summary>
    [SerializeField]
    private float _waitTime = 1f;

    /// <summary>
    /// Responsibility for the deleting of the script when disabling the object
    /// </summary>
    [SerializeField]
    private bool _destroyOnDisable = true;

    private void Awake()
    {
        _renderer = GetComponent<Renderer>();
        // Renderer.materials returns per-object instances, so changing emission here does not
        // alter the shared material assets.
        _materials = _renderer.materials;
        for (int i = 0; i < _materials.Length; i++)
        {
            // Enables emission so that writes to _EmissionColor have a visible effect.
            _materials[i].EnableKeyword("_EMISSION");
        }
    }

    void Start()
    {
        // Both coroutines write the same property; with the default one-second wait the fade-in
        // ends just as the second animation begins, but a shorter wait makes them overlap.
        StartCoroutine(ChangeEmissionColor(_baseColor, 1.0f));
        StartCoroutine(FromColorToColorAndDown(_baseColor, _intermediateColor, _timeDuration, _waitTime));
    }

    /// <summary>
    /// Handles Object Disabling
    /// </summary>
    private void OnDisable()
    {
        if (_destroyOnDisable)
        {
            StopAllCoroutines();
            // LinearToGammaSpace(0) is 0, so this clears the emission to black before the
            // component removes itself.
            SetColor(_baseColor * Mathf.LinearToGammaSpace(0f));
            Destroy(this);
        }
    }

    /// <summary>
    /// Sets the specified color to all materials
    /// </summary>
    /// <param name="color">Target Color</param>
    private void SetColor(Color color)
    {
        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetColor("_EmissionColor", color);
        }
    }

    /// <summary>
    /// Change color over time
    /// </summary>
    /// <param name="color">Target Color</param>
    /// <param name="duration">Animation Duration</param>
    /// <param name="waitingTime">Waiting for animation time</param>
    /// <returns></returns>
    IEnumerator ChangeEmissionColor(Color color, float duration, float waitingTime = 0f)
    {
        yield return new WaitForSeconds(waitingTime);
        float time = 0;
        float currentValue = 0;
        // A duration of zero or less skips the loop and goes straight to full brightness.
        while (time < duration)
        {
            currentValue = Mathf.Lerp(0f, 1f, time / duration);
            SetColor(color * Mathf.LinearToGammaSpace(currentValue));

            time += Time.deltaTime;
            yield return null;
        }
        // Snaps the emission to full brightness once the loop ends, since the last frame may stop
        // below full brightness.
        SetColor(color * Mathf.LinearToGammaSpace(1f));
    }
    
    /// <summary>
    /// Creates and evaporates light in different colors over time
    /// </summary>
    /// <param name="main">Base color</param>
    /// <param name="second">The brightest color that the animation will reach</param>
    /// <param name="timeDuration">Animation Duration</param>
    /// <param name="waitTime"> Waiting time before animation</param>
    /// <returns></returns>
    IEnumerator FromColorToColorAndDown(Color main, Color second, float timeDuration, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        float time = 0;
        float currentValue = 0;
        while (time < timeDuration)
        {
            // Brightness falls linearly from 1 to 0 across timeDuration, so the glow fades out
            // while shifting toward the brighter color.
            currentValue = Mathf.Lerp(1, 0, time / timeDuration);
            // The factor 3 makes the color reach the second color at one third of the duration and
            // hold it from there, since Color.Lerp clamps t to 0..1.
            Color finalColor = Color.Lerp(main, second, (time / timeDuration) * 3);
            finalColor *= Mathf.LinearToGammaSpace(currentValue);
            SetColor(finalColor);

            time += Time.deltaTime;
            yield return null;
        }
        SetColor(main * Mathf.LinearToGammaSpace(0));
    }
}
