using System.Collections;
using UnityEngine;

/// <summary>
/// Removes the listed scripts and particle objects after _time seconds, or at once when disabled if
/// _finishOnDisable is set, then removes itself.
/// </summary>
public class ScripterDestriyerAfterTime : MonoBehaviour
{
    /// <summary>
    /// Scripts assigned to the object
    /// </summary>
    [SerializeField]
    private MonoBehaviour[] _scripts;

    /// <summary>
    /// List of particles
    /// </summary>
    [SerializeField]
    private ParticleSystem[] _particles;

    /// <summary>
    /// Timer before destroying the object
    /// </summary>
    [SerializeField]
    private float _time;

    /// <summary>
    /// Immediate object removal parameter if the object is disabled
    /// </summary>
    [SerializeField]
    private bool _finishOnDisable = true;

    public ParticleSystem[] Particles
    {
        get
        {
            return _particles;
        }
    }

    public MonoBehaviour[] Scripts
    {
        get
        {
            return _scripts;
        }
    }

    void Start()
    {
        StartCoroutine(DestroyScript(_time));
    }

    private void OnDisable()
    {
        if (_finishOnDisable)
        {
            // Stops the pending timer first so FinishAnimation cannot run a second time once the
            // delay ends.
            StopAllCoroutines();
            FinishAnimation();
        }
    }

    /// <summary>
    /// Changes the direction of the particle as pointed at the camera
    /// </summary>
    private void SetLookAtCamera()
    {
        Vector3 cameraPosition = Camera.main.transform.position;
        for (int i = 0; i < _particles.Length; i++)
        {
            Transform local = _particles[i].transform;
            // Direction from the camera to the particle; only its Z angle is copied, so the
            // particle keeps its own X and Y rotation.
            Vector3 direction = (local.position - cameraPosition).normalized;
            Vector3 lookAt = Quaternion.LookRotation(direction).eulerAngles;
            Vector3 currentRotate = local.rotation.eulerAngles;
            local.rotation = Quaternion.Euler(new Vector3(currentRotate.x, currentRotate.y, lookAt.z));
        }
    }

    /// <summary>
    /// Destroys all scripts and an object
    /// </summary>
    private void FinishAnimation()
    {
        for (int i = 0; i < _scripts.Length; i++)
        {
            Destroy(_scripts[i]);
        }
        // Destroys each particle's whole GameObject, not just the ParticleSystem component; a null
        // entry in either array throws here.
        for (int i = 0; i < _particles.Length; i++)
        {
            Destroy(_particles[i].gameObject);
        }
        Destroy(this);
    }

    /// <summary>
    /// Calculation of the timer before destroying the object
    /// </summary>
    /// <param name="time">Total time before removal</param>
    /// <returns></returns>
    IEnumerator DestroyScript(float time)
    {
        // With nothing listed there is nothing to wait for, so the component removes itself in the
        // first frame without waiting for the timer.
        if (_scripts.Length == 0 && _particles.Length == 0)
        {
            FinishAnimation();
        }
        else
        {
            yield return new WaitForSeconds(time);
            FinishAnimation();
        }
    }
}
