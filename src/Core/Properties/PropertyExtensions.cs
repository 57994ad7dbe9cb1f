/*
 * Helpers that subscribe with an immediate first call, unsubscribe, and set numeric properties by
 * arithmetic; every setter returns whether the value changed.
 */
using System;

public static class PropertyExtensions
{
    /// <summary>
    /// Subscribes the handler and calls it at once with the current value.
    /// </summary>
    public static void Bind<T>(this IReadOnlyProperty<T> property, Action<T> handler)
    {
        // The handler is subscribed before the first call, so it also sees any change that this
        // call itself causes.
        property.ValueChanged += handler;
        handler(property.Value);
    }

    public static void Bind<T>(this IReadOnlyProperty<T> property, Action handler)
    {
        property.Changed += handler;
        handler();
    }

    public static void Detach<T>(this IReadOnlyProperty<T> property, Action<T> handler)
    {
        property.ValueChanged -= handler;
    }

    public static void Detach<T>(this IReadOnlyProperty<T> property, Action handler)
    {
        property.Changed -= handler;
    }

    public static bool Set<T>(this Property<T> property, T value, bool notifyListeners)
    {
        return property.Set(value, broadcast: notifyListeners);
    }

    public static bool Add(this Property<int> property, int value)
    {
        // Adding 0 leaves the value equal, so no event fires and false is returned.
        return property.Set(property.Value + value);
    }

    public static bool Subtract(this Property<int> property, int value)
    {
        return property.Set(property.Value - value);
    }

    public static bool Clamp(this Property<int> property, int min, int max)
    {
        // Value 12 with min 0 and max 10 becomes Max(12,0)=12, then Min(12,10)=10; if min exceeds
        // max, the result is max.
        return property.Set(Math.Min(Math.Max(property.Value, min), max));
    }

    public static bool Add(this Property<float> property, float value)
    {
        return property.Set(property.Value + value);
    }

    public static bool Subtract(this Property<float> property, float value)
    {
        return property.Set(property.Value - value);
    }
}
