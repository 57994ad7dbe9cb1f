/*
 * Switches a card window between idle particles, an opening burst, or no particles. The burst
 * plays a sound, emits each child particle system of the open effect at its maximum count, and
 * after _openCardAnimationTime seconds falls back to no particles. Init must run first, because it
 * caches those particle systems and turns both effects off.
 */
using System.Collections;
using UnityEngine;

public class CardWindowParticlesPresenter : UIDataViewPresenter
{
    [SerializeField] GameObject _idleCardParticlesGO;
    [SerializeField] GameObject _openCardParticlesGO;

    /// <summary>
    /// Filled in Init from the open effect's children and read by EmitStarParticles.
    /// </summary>
    ParticleSystem[] _openCardParticles;

    /// <summary>
    /// Seconds the open burst stays on before the coroutine switches to None.
    /// </summary>
    [SerializeField] float _openCardAnimationTime = 1.5f;

    public enum ParticlesAnimationType
    {
        Idle,
        Open,
        None
    }

    #region Animations
    public override void Init()
    {
        base.Init();

        _openCardParticles = _openCardParticlesGO.GetComponentsInChildren<ParticleSystem>();

        SetGameObjectsEnabled();
    }

    public void StartAnimation(ParticlesAnimationType type)
    {
        // Cancelling tweens and coroutines first keeps a pending open coroutine from later
        // switching off whatever is started now.
        LeanTween.cancel(gameObject);
        StopAllCoroutines();
        switch (type)
        {
            case ParticlesAnimationType.Idle:
                SetGameObjectsEnabled(idleParticles: true);
                break;
            case ParticlesAnimationType.Open:
                SetGameObjectsEnabled(openParticles: true);
                StartCoroutine(OpenCardAnimation_Async());
                break;
            case ParticlesAnimationType.None:
                SetGameObjectsEnabled();
                break;
            default:
                break;
        }
    }

    public void StopAnimation(ParticlesAnimationType type)
    {
        // Every case turns both effects off, so the argument does not change the result.
        switch (type)
        {
            case ParticlesAnimationType.Idle:
                SetGameObjectsEnabled();
                break;
            case ParticlesAnimationType.Open:
                SetGameObjectsEnabled();
                break;
            case ParticlesAnimationType.None:
                SetGameObjectsEnabled();
                break;
            default:
                break;
        }
    }

    IEnumerator OpenCardAnimation_Async()
    {
        MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("On_Buy_Celebrity");
        EmitStarParticles();
        yield return new WaitForSeconds(_openCardAnimationTime);
        StartAnimation(ParticlesAnimationType.None);
    }

    void EmitStarParticles()
    {
        var length = _openCardParticles.Length;
        for (int i = 0; i < length; i++)
        {
            // Each system is stopped before a one-off Emit of its maxParticles count, so the burst
            // replaces any continuous emission.
            _openCardParticles[i].Stop();
            _openCardParticles[i].Emit(_openCardParticles[i].maxParticles);
        }
    }

    /// <summary>
    /// Both parameters default to false and callers set at most one, so at most one effect is
    /// active at a time.
    /// </summary>
    void SetGameObjectsEnabled(bool idleParticles = false, bool openParticles = false)
    {
        _idleCardParticlesGO.SetActive(idleParticles);
        _openCardParticlesGO.SetActive(openParticles);
    }
    #endregion
}
