// Stand-in for LeanTween: one tween's settings and callbacks, returned by every chained setter.
using System;
using UnityEngine;

public class LTDescr
{
    private readonly float _time;
    private float _elapsed;
    private bool _pingPong;
    private bool _backwards;
    private Action<float> _apply;
    private Action<float> _onUpdateFloat;
    private Action<Vector3> _onUpdateVector;
    private Action _onComplete;
    private Action<object> _onCompleteParam;
    private object _onCompleteParamValue;

    internal LTDescr(GameObject target, float time)
    {
        Target = target;
        _time = time;
    }

    internal GameObject Target { get; }

    internal Func<Action<float>> Begin { get; set; }

    /// <summary>
    /// The ease type is ignored, so every tween here runs linearly; in LeanTween it shapes the
    /// curve.
    /// </summary>
    public LTDescr setEase(LeanTweenType easeType)
    {
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        _elapsed = -delay;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        _onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        _onUpdateVector = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
    {
        _onCompleteParam = onComplete;
        _onCompleteParamValue = onCompleteParam;
        return this;
    }

    public void cancel()
    {
        LeanTween.Cancel(this);
    }

    internal void Updated(float value)
    {
        _onUpdateFloat?.Invoke(value);
    }

    internal void Updated(Vector3 value)
    {
        _onUpdateVector?.Invoke(value);
    }

    internal bool Advance(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_elapsed < 0f)
        {
            return false;
        }
        if (_apply == null)
        {
            _apply = Begin();
        }
        var ratio = _time > 0f ? Math.Min(_elapsed / _time, 1f) : 1f;
        _apply(_backwards ? 1f - ratio : ratio);
        if (ratio < 1f)
        {
            return false;
        }
        if (_pingPong)
        {
            _backwards = !_backwards;
            _elapsed = 0f;
            return false;
        }
        return true;
    }

    internal void Complete()
    {
        _onComplete?.Invoke();
        _onCompleteParam?.Invoke(_onCompleteParamValue);
    }
}
