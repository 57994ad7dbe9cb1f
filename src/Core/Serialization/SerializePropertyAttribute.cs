using System;

namespace Core.Serialization
{
    /// <summary>
    /// Saves and loads the member even when it is not public, under the name given or its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializePropertyAttribute : Attribute
    {
        public SerializePropertyAttribute()
        {
        }

        public SerializePropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
