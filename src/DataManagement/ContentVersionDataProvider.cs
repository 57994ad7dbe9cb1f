/*
 * Keeps a log of numbered content versions in title data under "contentVersion". Each public
 * operation reads the whole ContentVersionsData with Get, changes it in memory and writes the
 * whole object back with Set. New versions are numbered one past the highest existing number,
 * starting at 0, and start disabled. GetVersionsToDelete groups the log by app version and
 * platform and keeps the latest version plus a limited number of enabled versions per group. Every
 * other log entry is returned as deletable. Each Set replaces the entire stored log.
 */
using System;
using System.Linq;
using UnityEngine;
using Core.Serialization;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using PlayFab.Json.Utilities;

namespace DataManagement
{
    public class ContentVersionDataProvider : TitleDataProvider<ContentVersionsData>
    {
        public ContentVersionDataProvider() : base("contentVersion")
        {
        }

        public override void Get(SuccessResultHandler result, ErrorResultHandler error)
        {
            base.Get(result, error);
        }

        /// <summary>
        /// Appends a disabled version for the given platforms and app version; success receives the
        /// new entry only after the log has been written.
        /// </summary>
        public void AddNewContentVersion(RuntimePlatform[] platforms, int appVersion, Action<VersionData> success, ErrorResultHandler error)
        {
            Get(
                contentVersions =>
                {
                    // A missing log is created empty here, so the very first version is accepted
                    // rather than rejected.
                    if (contentVersions == null)
                    {
                        contentVersions = new ContentVersionsData();
                    }

                    var lastVersion = contentVersions.LatestVersion;

                    // The number comes from the highest existing Version, not the log size: with
                    // versions 0, 1 and 4 present the new one is 5; with an empty log it is 0.
                    int newVersion = lastVersion != null ? lastVersion.Version + 1 : 0;
                    var contentVersionData = new VersionData
                    {
                        Version = newVersion,
                        Platforms = platforms,
                        AppVersion = appVersion,
                        Enabled = false
                    };
                    contentVersions.VersionsLog.Add(contentVersionData);
                    Set(contentVersions,
                        () => { if (success != null) { success(contentVersionData); } },
                        error);
                }, error);
        }

        public void SetVersionEnabled(VersionData versionData, bool enabled, Action success, ErrorResultHandler error)
        {
            Get(
                contentVersions =>
                {
                    if (contentVersions == null)
                    {
                        if (error != null)
                        {
                            error("Cannot set version enabled, versions log is empty");
                        }
                        return;
                    }

                    // Matches with VersionData.Equals, whereas DeleteVersion matches by Version
                    // number only.
                    VersionData version = contentVersions.VersionsLog.Find(v => v.Equals(versionData));
                    if (version != null)
                    {
                        version.Enabled = enabled;
                        Set(contentVersions,
                            () => { if (success != null) { success(); } },
                            error);
                    }
                    else if (error != null)
                    {
                        error("Version not found in log");
                    }
                }, error);
        }

        public void DeleteVersion(VersionData versionData, Action success, ErrorResultHandler error)
        {
            Debug.Log("Removing version " + versionData.Version);

            Get(
                contentVersions =>
                {
                    if (contentVersions == null)
                    {
                        if (error != null)
                        {
                            error("Cannot delete version, versions log is empty");
                        }
                        return;
                    }

                    // Only the Version number is compared, so any entry carrying that number is
                    // removed regardless of its other fields.
                    VersionData version = contentVersions.VersionsLog.Find(v => v.Version == versionData.Version);
                    if (version != null)
                    {
                        contentVersions.VersionsLog.Remove(version);
                        Set(contentVersions,
                            () => { if (success != null) { success(); } },
                            error);
                    }
                    else if (error != null)
                    {
                        error("Version not found in log: " + versionData.Version);
                    }
                }, error);
        }

        /// <summary>
        /// Produces deletion candidates without changing the stored log; backupSize is the number
        /// of enabled versions kept per app-version/platform group.
        /// </summary>
        public void GetVersionsToDelete(Action<List<VersionData>> success, ErrorResultHandler error, int backupSize = 3)
        {
            Get(
                contentVersions =>
                {
                    var started = new List<VersionData>();
                    var backup = new List<VersionData>();

                    // With no stored log there is nothing to delete, so an empty list is reported
                    // as success.
                    if (contentVersions == null)
                    {
                        if (success != null)
                        {
                            success(started);
                        }

                        return;
                    }

                    VersionData latestVersion = contentVersions.LatestVersion;
                    Dictionary<int, Dictionary<RuntimePlatform, List<VersionData>>> branchList = new Dictionary<int, Dictionary<RuntimePlatform, List<VersionData>>>();
                    
                    // The overall latest version is always kept, even when disabled or absent from
                    // a group's kept set.
                    backup.Add(latestVersion);

                    // Builds app version → platform → versions; a version listing several
                    // platforms is added to each of those platform lists.
                    foreach (VersionData versionData in contentVersions.VersionsLog)
                    {
                        if (!branchList.ContainsKey(versionData.AppVersion))
                        {
                            branchList.Add(versionData.AppVersion, new Dictionary<RuntimePlatform, List<VersionData>>());
                        }

                        foreach (RuntimePlatform rPlatform in versionData.Platforms)
                        {
                            if (!branchList[versionData.AppVersion].ContainsKey(rPlatform))
                            {
                                branchList[versionData.AppVersion].Add(rPlatform, new List<VersionData>{versionData});
                            }
                            else
                            {
                                branchList[versionData.AppVersion][rPlatform].Add(versionData);
                            }
                        }
                    }


                    foreach (var branch in branchList)
                    {
                        foreach (var kvPair in branch.Value)
                        {
                            // Each group keeps its own newest enabled versions, so a version kept
                            // by any group survives even if another group would drop it.
                            var versionsToBackup = SelectVersionsToBackup(kvPair.Value, latestVersion.Version, backupSize);

                            backup.AddRangeDistinct(versionsToBackup);
                        }
                    }

                    // Deletable versions are those in the log but not in backup, compared with
                    // VersionData's equality.
                    started.AddRange(contentVersions.VersionsLog.Except(backup));


                    if (success != null)
                    {
                        success(started);
                    }
                }, error);
        }


        /// <summary>
        /// Walks the group newest first and keeps enabled versions until backupSize of them are
        /// counted; the version numbered lastVersion is kept even when disabled but only counts if
        /// enabled. Example with backupSize 3 and versions 7 (latest, disabled), 6, 5 (disabled),
        /// 4, 3, 2: 7 is kept with count 0, then 6, 4 and 3 bring the count to 3, and 2 is dropped.
        /// </summary>
        private List<VersionData> SelectVersionsToBackup(List<VersionData> versions, int lastVersion, int backupSize)
        {
            List<VersionData> result = new List<VersionData>();
            // Sorts the caller's list in place; multiplying the comparison by -1 gives descending
            // Version order.
            versions.Sort((v1, v2) => v1.Version.CompareTo(v2.Version) * -1);

            int backedUp = 0;
            foreach (VersionData versionData in versions)
            {
                // The limit is checked before each item, so a backupSize of 0 or less returns an
                // empty list, not even the latest version.
                if (backupSize <= backedUp)
                {
                    break;
                }
                if (versionData.Version == lastVersion)
                {
                    result.Add(versionData);
                    if (versionData.Enabled)
                    {
                        ++backedUp;
                    }

                }
                else if (versionData.Enabled)
                {
                    result.Add(versionData);
                    ++backedUp;
                }
            }

            return result;
        }
    }

    public class ContentVersionsData
    {
        public ContentVersionsData()
        {
            VersionsLog = new List<VersionData>();
        }

        public List<VersionData> VersionsLog { get; set; }

        /// <summary>
        /// Computed from VersionsLog on each read and excluded from JSON, so only the log itself is
        /// stored.
        /// </summary>
        [JsonIgnore]
        public VersionData LatestVersion
        {
            get
            {
                // Returns the entry with the highest Version regardless of Enabled; on equal
                // numbers the earlier entry wins.
                if (!VersionsLog.Any())
                {
                    return null;
                }
                VersionData result = null;
                foreach (VersionData versionData in VersionsLog)
                {
                    if (result == null || versionData.Version > result.Version)
                    {
                        result = versionData;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Only enabled entries for exactly this app version that list the platform are considered;
        /// returns null when none match.
        /// </summary>
        public VersionData GetLatestVersionForPlatform(RuntimePlatform platform, int appVersion)
        {
            VersionData result = null;
            foreach (VersionData versionData in VersionsLog)
            {
                if (versionData.Enabled && versionData.AppVersion == appVersion && versionData.Platforms.Contains(platform))
                {
                    if (result == null || result.Version < versionData.Version)
                    {
                        result = versionData;
                    }
                }
            }

            return result;
        }
    }
}
