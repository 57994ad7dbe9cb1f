using System;

namespace Core.Serialization
{
    /// <summary>
    /// Only the members marked with SerializeProperty are saved and loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializeObjectAttribute : Attribute
    {
    }
}
