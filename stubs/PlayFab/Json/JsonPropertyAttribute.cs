// Stand-in for PlayFab.Json (the Json.NET copy in the PlayFab SDK): names a member's JSON key; FacadeContractResolver honours it.
using System;

namespace PlayFab.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonPropertyAttribute : Attribute
    {
        private int? _order;

        public JsonPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        public int Order
        {
            get { return _order ?? 0; }
            set { _order = value; }
        }

        internal int? OrderOrNull
        {
            get { return _order; }
        }
    }
}
