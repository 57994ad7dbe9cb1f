/*
 * Marks a field or property that the contract resolver always drops.
 */
using System;

namespace Core.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeIgnoreAttribute : Attribute
    {
    }
}
