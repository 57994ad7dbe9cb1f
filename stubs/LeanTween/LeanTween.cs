// Stand-in for LeanTween: tweens advance linearly (ease ignored) with the engine's frame time, set their end value and then call onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTweenRunner _runner;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () =>
        {
            var from = gameObject.transform.position;
            return ratio =>
            {
                gameObject.transform.position = from + (to - from) * ratio;
                tween.Updated(ratio);
            };
        };
        return Add(tween);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () =>
        {
            var from = gameObject.transform.position.y;
            return ratio =>
            {
                var position = gameObject.transform.position;
                position.y = Lerp(from, to, ratio);
                gameObject.transform.position = position;
                tween.Updated(ratio);
            };
        };
        return Add(tween);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () =>
        {
            var from = gameObject.transform.localPosition.y;
            return ratio =>
            {
                var position = gameObject.transform.localPosition;
                position.y = Lerp(from, to, ratio);
                gameObject.transform.localPosition = position;
                tween.Updated(ratio);
            };
        };
        return Add(tween);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () =>
        {
            var from = gameObject.transform.localScale;
            return ratio =>
            {
                gameObject.transform.localScale = from + (to - from) * ratio;
                tween.Updated(ratio);
            };
        };
        return Add(tween);
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        var tween = new LTDescr(rectTransform.gameObject, time);
        tween.Begin = () =>
        {
            var image = rectTransform.GetComponent<UnityEngine.UI.Image>();
            var from = image != null ? image.color.a : to;
            return ratio =>
            {
                if (image != null)
                {
                    var color = image.color;
                    color.a = Lerp(from, to, ratio);
                    image.color = color;
                }
                tween.Updated(ratio);
            };
        };
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () => ratio => callOnUpdate(Lerp(from, to, ratio));
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () => ratio => tween.Updated(Lerp(from, to, ratio));
        return Add(tween);
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        var tween = new LTDescr(gameObject, time);
        tween.Begin = () => ratio => tween.Updated(from + (to - from) * ratio);
        return Add(tween);
    }

    public static void cancel(GameObject gameObject)
    {
        _tweens.RemoveAll(t => ReferenceEquals(t.Target, gameObject));
    }

    internal static void Cancel(LTDescr tween)
    {
        _tweens.Remove(tween);
    }

    internal static void Tick(float deltaTime)
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (!_tweens.Contains(tween))
            {
                continue;
            }
            if (!tween.Target)
            {
                _tweens.Remove(tween);
            }
            else if (tween.Advance(deltaTime))
            {
                _tweens.Remove(tween);
                tween.Complete();
            }
        }
    }

    /// <summary>
    /// Any number of tweens can run here, whereas LeanTween keeps a fixed pool of tweens (400 by
    /// default) and logs an error when it runs out.
    /// </summary>
    private static LTDescr Add(LTDescr tween)
    {
        if (!_runner)
        {
            var runnerObject = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<LeanTweenRunner>();
        }
        _tweens.Add(tween);
        return tween;
    }

    private static float Lerp(float from, float to, float ratio)
    {
        return from + (to - from) * ratio;
    }
}

internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Tick(Time.deltaTime);
    }
}
