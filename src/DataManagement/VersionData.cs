/*
 * Describes one content version: its target platforms, content and app version numbers, an enabled
 * flag and a file count. Content keys for a version sit under their own folder.
 */
using System.Linq;
using PlayFab.Json;
using UnityEngine;

namespace DataManagement
{
    public class VersionData 
    {
        [JsonIgnore] 
        public const string ContentFolder = "Content/";
        public RuntimePlatform[] Platforms { get; set; }
        public int Version { get; set; }
        public int AppVersion { get; set; }
        public bool Enabled { get; set; }
        public int FilesCount { get; set; }
        
        [JsonIgnore]
        public string ContentKeyPrefix
        {
            // For example, Version 3 gives the prefix Content/3/.
            get { return ContentFolder + Version + "/"; }
        }

        protected bool Equals(VersionData other)
        {
            // Platforms are compared element by element in order, and FilesCount plays no part in
            // equality.
            return Platforms.SequenceEqual(other.Platforms) 
                && Version == other.Version 
                && AppVersion == other.AppVersion 
                && Enabled == other.Enabled;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((VersionData) obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
