/*
 * Fades the child objects of a container GameObject out, hides them, and shows them again at a
 * given alpha. The constructor records the container's direct children, its Graphic components and
 * its Renderers once, so anything added later is not affected. Show stops a running hide coroutine
 * and cancels tweens on the container before it applies the alpha and reactivates the children.
 * Hide either deactivates the children at once or starts a coroutine on the Director instance that
 * tweens alpha to zero over 1.5 seconds and then deactivates them. Renderers that receive shadows
 * keep their alpha and only have their shadow casting switched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContainerAnimationController
{
    private readonly GameObject _containerGo;
    private Coroutine _animationCoroutine;

    private readonly List<Renderer> _renderers = new List<Renderer>();
    private readonly List<Graphic> _colorizables = new List<Graphic>();
    private readonly List<GameObject> _children = new List<GameObject>();
    
    private float _fromAlpha = 1f;
    private float _toAlpha;
    private MonoBehaviour _executor;

    public ContainerAnimationController(GameObject containerGo)
    {
        // The class is not a MonoBehaviour, so its coroutines are started on the Director
        // instance.
        _executor = Director.Instance;
        _containerGo = containerGo;
        
        // Only direct children are collected, and SetEnabled switches only these, so the container
        // object itself stays active.
        for (int i = 0; i < _containerGo.transform.childCount; i++)
        {
            var child = _containerGo.transform.GetChild(i).gameObject;
            if (child == null)
            {
                continue;
            }

            _children.Add(child);
        }
        
        // GetComponentsInChildren also returns components on the container itself, and by default
        // it skips objects that are inactive at construction time.
        var graphics = _containerGo.transform.GetComponentsInChildren<Graphic>();
        if (graphics != null)
        {
            _colorizables.AddRange(graphics);
        }

        var renderers = _containerGo.transform.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            _renderers.AddRange(renderers);
        }
        IsAnimationEnabled = true;
    }

    public bool IsAnimationEnabled { get; set; }

    public void Show(float alpha = 1)
    {
        // A running fade would otherwise deactivate the children after Show has made them visible.
        if (_animationCoroutine != null)
        {
            _executor.StopCoroutine(_animationCoroutine);
        }

        // Stops the alpha tween so it cannot overwrite the alpha set below.
        LeanTween.cancel(_containerGo.gameObject);

        SetCastShadowsEnabled(true);
        OnAlphaChanged(alpha);
        SetEnabled(true);
    }

///<param name="animated">with some animation</param>
    public void Hide(bool animated = false)
    {
        // Shadow casting is switched off at once, even when the fade is animated.
        SetCastShadowsEnabled(false);
        if (animated && IsAnimationEnabled)
        {
            // An inactive container has nothing visible to fade, so its children are switched off
            // without a tween.
            if (_containerGo.gameObject.activeInHierarchy)
            {
                _animationCoroutine = _executor.StartCoroutine(HideAnimationCoroutine());
            }
            else
            {
                SetEnabled(false);
            }
        }
        else
        {
            SetEnabled(false);
        }
    }

    private IEnumerator HideAnimationCoroutine()
    {
        var tweenTime = 1.5f;

        // The fade starts from the first renderer's material alpha, or from the first graphic's
        // alpha when there are no renderers. _toAlpha keeps its default of 0, so the fade ends
        // fully transparent.
        _fromAlpha = _renderers.Count > 0
            ? _renderers[0].material.color.a
            : (_colorizables.Count > 0 ? _colorizables[0].color.a : _fromAlpha);

        // The tween is attached to the container object, so the LeanTween.cancel call in Show
        // stops it.
        LeanTween.value(_containerGo.gameObject, OnAlphaChanged, _fromAlpha, _toAlpha, tweenTime).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(tweenTime);
        SetEnabled(false);
        Debug.Log("Hide End: " + ((_containerGo != null && _containerGo.gameObject != null) ? _containerGo.gameObject.name : "<none>"));
    }

    private void OnAlphaChanged(float alpha)
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            var currentRenderer = _renderers[i];
            // Renderers that receive shadows are left to SetCastShadowsEnabled and keep their
            // alpha.
            if (currentRenderer.receiveShadows)
            {
                continue;
            }

            // Renderer.material gives this renderer its own material instance, so the color change
            // does not reach other renderers that share the asset.
            var currentMaterial = currentRenderer.material;
            var currentColor = currentMaterial.color;
            currentColor.a = alpha;
            currentMaterial.color = currentColor;
        }
        
        for (int i = 0; i < _colorizables.Count; i++)
        {
            var currentGraphic = _colorizables[i];
            var currentColor = currentGraphic.color;
            currentColor.a = alpha;
            currentGraphic.color = currentColor;
        }
    }

    private void SetCastShadowsEnabled(bool enabled)
    {
        for (int i = 0; i < _renderers.Count; i++)
        {
            if (_renderers[i].receiveShadows)
            {
                if (enabled)
                {
                    // ShadowsOnly leaves the mesh invisible and draws only its shadow.
                    _renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                }
                else
                {
                    _renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
    }
        
    private void SetEnabled(bool enabled)
    {
        for (int i = 0; i < _children.Count; i++)
        {
            var currentGo = _children[i];
            // Children destroyed since construction are skipped.
            if (currentGo != null)
            {
                currentGo.SetActive(enabled);
            }
        }
    }
}
