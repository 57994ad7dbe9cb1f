/*
 * Compares two objects by the public instance field or property named by _memberName, read by
 * reflection on every call.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Names the field or property of a [SortableListElement] class that a sort button compares.
/// </summary>
[Serializable]
public class SortableObjectInfo
{
    [SerializeField] private string _memberName;

    public int Compare(object a, object b)
    {
        // Comparer.Default puts null before any value and treats two nulls as equal. It throws
        // when neither value implements IComparable.
        return Comparer.Default.Compare(GetValue(a), GetValue(b));
    }

    private object GetValue(object item)
    {
        if (item == null)
        {
            return null;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        Type type = item.GetType();
        // Fields are tried before properties, and a name matching neither throws
        // MissingMemberException.
        FieldInfo field = type.GetField(_memberName, flags);
        if (field != null)
        {
            return field.GetValue(item);
        }
        PropertyInfo property = type.GetProperty(_memberName, flags);
        if (property == null)
        {
            throw new MissingMemberException(type.Name, _memberName);
        }
        return property.GetValue(item);
    }
}
