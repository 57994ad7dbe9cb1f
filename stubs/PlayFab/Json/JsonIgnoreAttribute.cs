// Stand-in for PlayFab.Json (the Json.NET copy in the PlayFab SDK): keeps a member out of JSON; FacadeContractResolver honours it.
using System;

namespace PlayFab.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }
}
