using System;
using System.Collections.Generic;
using Core.Serialization;
using UnityEngine;

namespace QuestsSystem
{
    public class QuestsStaticData
    {
        /// <summary>
        /// List of initial quests, which will be added automatically during the profile creation
        /// </summary>
        public List<int> InitialQuests;

        /// <summary>
        /// List of all quest with their series and reward info
        /// </summary>
        public List<QuestPrototype> Prototypes = new List<QuestPrototype>();

        /// <summary>
        /// Default cooldown is one day, 86400 seconds. It is kept as int seconds for serialization,
        /// and the TimeSpan view below is excluded from it.
        /// </summary>
        public int SkipDeltaTimeSeconds = (int)TimeSpan.FromDays(1).TotalSeconds;

        [HideInInspector, SerializeIgnore]
        public TimeSpan SkipDeltaTime => TimeSpan.FromSeconds(SkipDeltaTimeSeconds);
    }
}
