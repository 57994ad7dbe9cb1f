/*
 * Loads behaviour trees by resource key, keeping one deserialized prototype per key in a static
 * cache and giving each caller its own deep copy.
 */
using System.Collections.Generic;
using Behaviour;
using Core.Data;
using static Core.Serialization.Serialization;
using UnityEngine;

namespace GameRolesBehaviourSystem
{
    public static class BehaviourTreePool
    {
        private static readonly Dictionary<string, BehaviourTree> BehaviourTreesPrototypes = new Dictionary<string, BehaviourTree>();

        public static BehaviourTree CreateBehaviourTree(string resourceKey)
        {
            // A failed load stores nothing, so a later call with the same key tries the lookup and
            // deserialization again.
            if (!BehaviourTreesPrototypes.ContainsKey(resourceKey))
            {
                var behaviourresString =
                    ((IDynamicContext)MonoSingleton<AppResources>.Instance.ResourceManager).Evaluate(resourceKey)?.ToString();
                if (!string.IsNullOrEmpty(behaviourresString))
                {
                    var loadedBehaviourTree=Serializer.DeSerializeFromString<BehaviourTree>(behaviourresString);
                    if (loadedBehaviourTree != null)
                    {
                        BehaviourTreesPrototypes[resourceKey] = loadedBehaviourTree;
                    }
                }
            }

            if (BehaviourTreesPrototypes.ContainsKey(resourceKey))
            {
                // Copying keeps callers from changing the shared prototype or each other's trees.
                return BehaviourTreesPrototypes[resourceKey].DeepCopy();
            }

            // Reached when the resource text is null or empty, or deserialization returned null.
            Debug.LogError("Behaviour Tree " + resourceKey + " not found");

            return null;
        }
    }
}
