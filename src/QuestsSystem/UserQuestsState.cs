using System;
using System.Collections.Generic;
using RewardSystem;

namespace QuestsSystem
{
    /// <summary>
    /// Saved form of the manager's state. Null SkippedQuests or TypeIdToSeriesIndex are replaced
    /// with empty ones on Init. A default LastSkipTime, far in the past, means skipping is allowed
    /// right away.
    /// </summary>
    public class UserQuestsState
    {
        /// <summary>
        /// The last time when player skipped the quest
        /// </summary>
        public DateTime LastSkipTime;

        /// <summary>
        /// The quest states list
        /// </summary>
        public List<UserQuestState> States;

        /// <summary>
        /// The quest ids list
        /// </summary>
        public Dictionary<int, int> TypeIdToSeriesIndex;

        /// <summary>
        /// The list of quest, which were skipped the last time
        /// </summary>
        public List<int> SkippedQuests;
    }
}
