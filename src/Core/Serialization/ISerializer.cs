/*
 * Contract for turning objects into strings or files and back; only file writing takes formatting,
 * reference and type-name options.
 */
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;

namespace Core.Serialization
{
    public interface ISerializer
    {
        string SerializeToString(object obj);

        T DeSerializeFromString<T>(string data);

        T DeSerializeFromFile<T>(string path);

        void SerializeToFile(object obj, string path, Formatting formatting = Formatting.None,
            PreserveReferencesHandling referencesHandling = PreserveReferencesHandling.None,
            FormatterAssemblyStyle assemblyStyle = FormatterAssemblyStyle.Simple);
    }
}
