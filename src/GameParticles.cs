/*
 * Loads a particle prefab from the Particles resources, instantiates it at the given position,
 * optionally under root, and plays the first ParticleSystem found on it or its children. When
 * destruction or a callback is wanted, the scheduler fires once after the system's duration.
 */
using UnityEngine;

public class GameParticles
{
    public static void PlayParticleAnimation(string particleFileName, Vector3 particePosition, Transform root = null, bool destroyOnFinish = true, System.Action onComplete = null)
    {
        var particlePrefab = LegacyResourceManager.LoadResourcesForObject<GameObject>(
            particleFileName, "Particles", true);

        var particleGameObject = GameObject.Instantiate<GameObject>(particlePrefab);
        particleGameObject.transform.position = particePosition;
        // SetParent keeps the world position by default, so the position set above survives
        // parenting.
        if (root != null)
			particleGameObject.transform.SetParent(root);

        var particleSystem = particleGameObject.GetComponentInChildren<ParticleSystem>();
        particleSystem.Play();

        // With destroyOnFinish false and no onComplete, nothing is scheduled and the instance
        // stays in the scene.
        if (destroyOnFinish || onComplete != null)
        {
            // The instance is passed through the scheduler as its argument and cast back inside
            // the callback.
            MonoSingleton<Director>.Instance.Scheduler.Schedule(go =>
                                                {
                                                    if (destroyOnFinish)
                                                        GameObject.Destroy(go as GameObject);
                                                    if (onComplete != null)
                                                        onComplete();
                                                }, particleGameObject, particleSystem.duration);
        }
    }
}
