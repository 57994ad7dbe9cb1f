/*
 * Maps one progress value onto a list of transforms. Setting Value clamps it to 0–1, interpolates
 * it across each entry's MinValue–MaxValue range, and writes the result to one axis of that
 * entry's local scale or local position. An entry with IsHideOnMin set is hidden when its result
 * is at its minimum. Initialization is lazy and runs on the first read or write of Value.
 */
using System;
using UnityEngine;

public class BoxProgress : MonoBehaviour
{
    [SerializeField]
    private ScaleProgressData[] _data;

    private float _value;
    private bool _inited;

    void Init()
    {
        if (!_inited)
        {
            _inited = true;
            // -1 lies outside the clamped range, so assigning 0 on the next line always counts as
            // a change and applies the 0 state to every entry.
            _value = -1f;
            Value = 0;
        }
    }

    public float Value
    {
        get
        {
            Init();
            return _value;
        }
        set
        {
            Init();
            if (_value != value)
            {
                _value = Mathf.Clamp01(value);

                for (int i = 0; i < _data.Length; i++)
                {
                    ScaleProgressData inData = _data[i];

                    // Example: MinValue 0.2, MaxValue 1 and Value 0.5 give 0.2 + 0.8 × 0.5 = 0.6.
                    float depValue = inData.MinValue + (inData.MaxValue - inData.MinValue) * _value;

                    if (inData.Fill == FillType.Scale)
                    {
                        inData.Target.localScale = ApplyAxis(inData.Target.localScale, depValue, inData.Axis);
                    }
                    else if(inData.Fill == FillType.Move)
                    {
                        inData.Target.localPosition = ApplyAxis(inData.Target.localPosition, depValue, inData.Axis);
                    }

                    if (inData.IsHideOnMin && Mathf.Abs(depValue - inData.MinValue) < 0.01)
                    {
                        inData.Target.gameObject.SetActive(false);
                    }
                    else
                    {
                        inData.Target.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private Vector3 ApplyAxis(Vector3 data, float value, AxisTypes axis)
    {
        Vector3 result = data;

        if(axis == AxisTypes.X)
        {
            result.x = value;
        }
        else if (axis == AxisTypes.Y)
        {
            result.y = value;
        }
        else if (axis == AxisTypes.Z)
        {
            result.z = value;
        }

        return result;
    }
}

[Serializable]
public class ScaleProgressData
{
    public Transform Target;
    public float MaxValue;
    public float MinValue;
    public AxisTypes Axis;
    public FillType Fill;
    public bool IsHideOnMin = true;
}
