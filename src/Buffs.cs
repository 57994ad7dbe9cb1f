/*
 * Stores a float modifier per buff type and raises Changed after every bulk Update, and from the
 * indexer setter only when a value is new or differs. Reading a missing type through the indexer
 * gives 0. TryAffectValue applies a stored modifier to a caller's number, either as a fraction
 * (original + original * value) or as a flat addition, and returns whether the type was present.
 * The constructor keeps the dictionary it is given, and GetState returns that same instance, so
 * edits made through it raise no Changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameConstants;

public class Buffs : IEnumerable<KeyValuePair<BuffTypes, float>>, IReadOnlyBuffs
{
    private readonly Dictionary<BuffTypes, float> _values;

    public event Action Changed;
    
    #region IEnumerable functions
    IEnumerator IEnumerable.GetEnumerator()
    {
        return _values.GetEnumerator();
    }

    #endregion

    #region Properties
    public int Count {
        get { return _values.Count; }
    }

    public ICollection<BuffTypes> Types {
        get { return _values.Keys; }
    }

    #endregion

    public Buffs() : this(new Dictionary<BuffTypes, float>()) {}

    public Buffs(Dictionary<BuffTypes, float> buffs)
    {
        _values = buffs ?? new Dictionary<BuffTypes, float>();
    }

    public Dictionary<BuffTypes, float> GetState()
    {
        return _values;
    }

    public IEnumerator<KeyValuePair<BuffTypes, float>> GetEnumerator()
    {
        return _values.GetEnumerator();
    }
    
    public void Update(IReadOnlyBuffs other, bool clean = true)
    {
        // The cast throws InvalidCastException unless the argument really is a Buffs instance.
        Update((Buffs)other, clean);
    }
    
    public void Update(Buffs other, bool clean = true)
    {
        // With clean the result equals other's entries exactly; without it, other's keys overwrite
        // matching ones and all other keys stay.
        if(clean)
            _values.Clear();
        foreach (var otherKvp in other._values)
        {
            _values[otherKvp.Key] = otherKvp.Value;
        }

        // Changed fires after every Update, even when no value actually differed.
        if (Changed != null)
            Changed();
    }

    public float this[BuffTypes buffType] {
        get {
            float value;
            return _values.TryGetValue(buffType, out value) ? value : 0f;
        }

        set {
            float oldValue;
            // A key that was absent always counts as changed; otherwise differences under 0.00001
            // are stored silently without raising Changed.
            bool changed = !_values.TryGetValue(buffType, out oldValue) || Math.Abs(oldValue - value) >= .00001f;

            _values[buffType] = value;

            if (changed && Changed != null)
                Changed();
        }
    }

    public bool TryAffectValue(BuffTypes buffType, ref float originalValue, bool multiply = true)
    {
        return TryAffectValue(_values, buffType, ref originalValue, multiply);
    }

    public bool TryAffectValue(BuffTypes buffType, ref int originalValue, bool multiply = true)
    {
        return TryAffectValue(_values, buffType, ref originalValue, multiply);
    }

    public static bool TryAffectValue(Dictionary<BuffTypes, float> values, BuffTypes buffType, ref float originalValue, bool multiply = true)
    {
        float buffValue;
        if (values.TryGetValue(buffType, out buffValue))
        {
            ApplyValue(ref originalValue, buffValue, multiply);
            return true;
        }
        return false;
    }

    public static bool TryAffectValue(Dictionary<BuffTypes, float> values, BuffTypes buffType, ref int originalValue, bool multiply = true)
    {
        float buffValue;
        if (values.TryGetValue(buffType, out buffValue))
        {
            // The buff is applied as a float and the result is truncated to int.
            float value = originalValue;
            ApplyValue(ref value, buffValue, multiply);
            // Example: original 10 with buff 0.25 and multiply gives 12.5, stored as 12.
            originalValue = (int)value;
            return true;
        }
        return false;
    }
    
    private static void ApplyValue(ref float original, float value, bool multiply)
    {
        // Example: original 100 with value 0.2 gives 120 when multiplying and 100.2 when adding.
        original = multiply ? original + (original * value) : original + value;
    }

    private static void ApplyValue(ref int original, int value, bool multiply)
    {
        original = multiply ? original + (original * value) : original + value;
    }
}
