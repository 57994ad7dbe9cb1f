/*
 * Plain data model for a versioned list of resource entries, each with a key, a path value, a hash
 * and the keys it depends on.
 */
using System.Collections.Generic;
using PlayFab.Json;

namespace Core.Data.Model
{
    public class ResourceManifest
    {
        public int Version { get; set; }

        public ResourceManifest()
        {
            Resources = new List<ResourceData>();
        }

        public List<ResourceData> Resources { get; set; }
    }

    public class ResourceData
    {
        public ResourceData()
        {
        }

        public string Key { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Left out of JSON by the JsonIgnore attribute.
        /// </summary>
        [JsonIgnore]
        public string FullPath { get; set; }

        public int Hash { get; set; }

        /// <summary>
        /// Names other entries by their Key.
        /// </summary>
        public List<string> Deps { get; set; }
    }
}
