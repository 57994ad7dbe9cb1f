/*
 * Begin plays the inspector-assigned particle system along with its children, and End stops it.
 */
using UnityEngine;

public class ReconFightVisualizer : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particles;

    public void Begin()
    {
        _particles.Play(true);
    }

    public void End()
    {
        _particles.Stop();
    }
}
