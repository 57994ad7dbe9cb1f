using System;
using Newtonsoft.Json.Serialization;

namespace Core.Serialization
{
    /// <summary>
    /// Finds the game's own types by full name whatever assembly the data names, or none.
    /// </summary>
    internal class TypeBinder : DefaultSerializationBinder
    {
        public static readonly TypeBinder Instance = new TypeBinder();

        public override Type BindToType(string assemblyName, string typeName)
        {
            return typeof(TypeBinder).Assembly.GetType(typeName) ?? base.BindToType(assemblyName, typeName);
        }
    }
}
