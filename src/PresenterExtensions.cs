using System;
using System.Linq;
using UnityEngine;

public static class PresenterExtensions
{
    /// <summary>
    /// Links the target to every presenter in the hierarchy, inactive ones included, that takes
    /// it: presenters of a model type the target is, and presenters of any target. Higher
    /// LinkPriority first.
    /// </summary>
    public static void InitPresenters(this GameObject gameObject, object target)
    {
        Init(gameObject, target, false);
    }

    /// <summary>
    /// Links the target only to presenters whose model type is exactly the target's type.
    /// </summary>
    public static void InitPresentersStrict(this GameObject gameObject, object target)
    {
        Init(gameObject, target, true);
    }

    private static void Init(GameObject gameObject, object target, bool strict)
    {
        if (target == null)
        {
            return;
        }

        var targetType = target.GetType();
        var presenters = gameObject.GetComponentsInChildren<IPresenter>(true)
            .Where(p => Accepts(p, targetType, strict))
            .OrderByDescending(p => p.LinkPriority)
            .ToList();

        foreach (var presenter in presenters)
        {
            presenter.Init(target);
        }
    }

    private static bool Accepts(IPresenter presenter, Type targetType, bool strict)
    {
        var modelTypes = presenter.GetType().GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPresenter<>))
            .Select(i => i.GetGenericArguments()[0])
            .ToList();

        if (modelTypes.Count == 0)
        {
            return !strict;
        }

        return modelTypes.Any(t => strict ? t == targetType : t.IsAssignableFrom(targetType));
    }
}
