// Stand-in for PlayFab.Json: a Newtonsoft.Json contract resolver that honours PlayFab.Json's JsonProperty and JsonIgnore attributes.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PlayFab.Json
{
    public class FacadeContractResolver : DefaultContractResolver
    {
        public static readonly FacadeContractResolver Instance = new FacadeContractResolver();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
            {
                property.Ignored = true;
            }
            var attribute = member.GetCustomAttribute<JsonPropertyAttribute>(true);
            if (attribute != null)
            {
                if (attribute.PropertyName != null)
                {
                    property.PropertyName = attribute.PropertyName;
                }
                // Only the name and order carry over; Json.NET's JsonProperty also takes options
                // such as Required and NullValueHandling.
                property.Order = attribute.OrderOrNull;
            }
            return property;
        }
    }
}
