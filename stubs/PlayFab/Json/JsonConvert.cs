// Stand-in for PlayFab.Json: JsonConvert, settings and option names handed on to Newtonsoft.Json.
namespace PlayFab.Json
{
    public static class JsonConvert
    {
        public static string SerializeObject(object value, Newtonsoft.Json.Formatting formatting, JsonSerializerSettings settings)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, formatting, settings);
        }

        public static T DeserializeObject<T>(string value, JsonSerializerSettings settings)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, settings);
        }
    }

    public class JsonSerializerSettings : Newtonsoft.Json.JsonSerializerSettings
    {
        public JsonSerializerSettings()
        {
            // New settings start with FacadeContractResolver, unlike Json.NET settings, which have
            // no resolver, so PlayFab.Json attributes are read.
            ContractResolver = FacadeContractResolver.Instance;
        }
    }

    public static class Formatting
    {
        public const Newtonsoft.Json.Formatting None = Newtonsoft.Json.Formatting.None;
        public const Newtonsoft.Json.Formatting Indented = Newtonsoft.Json.Formatting.Indented;
    }

    public static class TypeNameHandling
    {
        public const Newtonsoft.Json.TypeNameHandling Auto = Newtonsoft.Json.TypeNameHandling.Auto;
        public const Newtonsoft.Json.TypeNameHandling All = Newtonsoft.Json.TypeNameHandling.All;
    }

    public static class PreserveReferencesHandling
    {
        public const Newtonsoft.Json.PreserveReferencesHandling None = Newtonsoft.Json.PreserveReferencesHandling.None;
    }
}
