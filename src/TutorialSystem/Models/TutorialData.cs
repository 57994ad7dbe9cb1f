/*
 * Describes tutorial content. TutorialData lists persistent tasks and scene items, and each
 * TutorialDataItem names its block, the keys of its start, main and stop behaviours, and two rule
 * lists. The manager starts both lists when an item becomes active, polls them each tick, and
 * stops them when the active set is cleared. Passing main rules start the item's scene; a passing
 * skip rule marks it passed without playing it.
 */
using System.Collections.Generic;
using Behaviour;
using UnityEngine;
using Core.Messaging;
using Core.Data;
using Core.Serialization;
using TutorialSystem.PersistantTasks;

namespace TutorialSystem.Models
{
    public class TutorialData
    {
        public List<TutorialSystem.PersistantTasks.TutorPersistantTask> PersistantTasks;

        public List<TutorialDataItem> Items;
    }

    public class TutorialDataItem
    {
        public string Key;
        public string BlockId;

        public string BehaviourStartKey;
        public string BehaviourKey;
        public string BehaviourStopKey;

        public List<BaseTutorialRule> Rules;
        public List<BaseTutorialRule> SkipRules;

        /// <summary>
        /// A null list is ignored; each rule receives the same context.
        /// </summary>
        public void StartRules(IDynamicContext context)
        {
            if (Rules == null)
            {
                return;
            }

            for (var i = 0; i < Rules.Count; i++)
            {
                Rules[i].Start(context);
            }
        }

        /// <summary>
        /// Every rule must pass, and the loop returns at the first false, so later rules are not
        /// updated on that call. A null or empty list counts as passed, so an item without rules
        /// triggers on its first poll.
        /// </summary>
        public bool UpdateRules()
        {
            if (Rules == null || Rules.Count == 0)
            {
                return true;
            }

            for (var i = 0; i < Rules.Count; i++)
            {
                if (!Rules[i].Update())
                {
                    return false;
                }
            }

            return true;
        }

        public void StopRules()
        {
            if (Rules == null)
            {
                return;
            }

            for (var i = 0; i < Rules.Count; i++)
            {
                Rules[i].Stop();
            }
        }

        public void StartSkipRules(IDynamicContext context)
        {
            if (SkipRules == null)
            {
                return;
            }

            for (var i = 0; i < SkipRules.Count; i++)
            {
                SkipRules[i].Start(context);
            }
        }

        /// <summary>
        /// One passing skip rule is enough, and rules after it are not updated once one returns
        /// true. A null or empty list never skips.
        /// </summary>
        public bool UpdateSkipRules()
        {
            if (SkipRules == null || SkipRules.Count == 0)
            {
                return false;
            }

            for (var i = 0; i < SkipRules.Count; i++)
            {
                if (SkipRules[i].Update())
                {
                    return true;
                }
            }

            return false;
        }

        public void StopSkipRules()
        {
            if (SkipRules == null)
            {
                return;
            }

            for (var i = 0; i < SkipRules.Count; i++)
            {
                SkipRules[i].Stop();
            }
        }

        /// <summary>
        /// The key is what the manager's activation log prints for the item.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }

    public class TutorialBlock
    {
        public List<string> PassedScenes = new List<string>();
    }
}
