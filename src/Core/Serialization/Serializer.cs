/*
 * Each call builds fresh Json.NET settings that share one contract resolver, the type binder and
 * three custom converters; the string methods always use compact output, no reference tracking and
 * simple assembly names, while SerializeToFile takes these as arguments.
 */
using System.IO;
using System.Runtime.Serialization.Formatters;
using JsonDotNet2.Extras.CustomConverters;
using Newtonsoft.Json;

namespace Core.Serialization
{
    /// <summary>
    /// JSON through Json.NET. Objects whose runtime type differs from the declared one carry
    /// their type name, so abstract and interface members load back.
    /// </summary>
    public class Serializer : ISerializer
    {
        /// <summary>
        /// A single resolver instance is reused by every settings object this class creates.
        /// </summary>
        private static readonly ContractResolver _contractResolver = new ContractResolver();

        public string SerializeToString(object obj)
        {
            return JsonConvert.SerializeObject(obj, CreateSettings(Formatting.None, PreserveReferencesHandling.None, FormatterAssemblyStyle.Simple));
        }

        public T DeSerializeFromString<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data, CreateSettings(Formatting.None, PreserveReferencesHandling.None, FormatterAssemblyStyle.Simple));
        }

        public T DeSerializeFromFile<T>(string path)
        {
            // The whole file is read into memory first; a missing file makes File.ReadAllText
            // throw.
            return DeSerializeFromString<T>(File.ReadAllText(path));
        }

        public void SerializeToFile(object obj, string path, Formatting formatting = Formatting.None,
            PreserveReferencesHandling referencesHandling = PreserveReferencesHandling.None,
            FormatterAssemblyStyle assemblyStyle = FormatterAssemblyStyle.Simple)
        {
            string directory = Path.GetDirectoryName(path);
            // A bare file name yields an empty directory name, so nothing is created; otherwise
            // every missing level of the path is made.
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // WriteAllText replaces any existing file.
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, CreateSettings(formatting, referencesHandling, assemblyStyle)));
        }

        private static JsonSerializerSettings CreateSettings(Formatting formatting, PreserveReferencesHandling referencesHandling, FormatterAssemblyStyle assemblyStyle)
        {
            // Any assemblyStyle other than Full maps to simple assembly names, and non-public
            // parameterless constructors may be used.
            var settings = new JsonSerializerSettings
            {
                Formatting = formatting,
                PreserveReferencesHandling = referencesHandling,
                TypeNameHandling = TypeNameHandling.Auto,
                TypeNameAssemblyFormatHandling = assemblyStyle == FormatterAssemblyStyle.Full
                    ? TypeNameAssemblyFormatHandling.Full
                    : TypeNameAssemblyFormatHandling.Simple,
                SerializationBinder = TypeBinder.Instance,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ContractResolver = _contractResolver
            };
            // Converters are added on each call, so every serialize and deserialize call gets its
            // own instances.
            settings.Converters.Add(new AnimationCurveConverter());
            settings.Converters.Add(new BoundsConverter());
            settings.Converters.Add(new BuffsConverter());
            return settings;
        }
    }
}
