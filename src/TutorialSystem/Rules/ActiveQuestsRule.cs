/*
 * Tutorial rule that is ready when at least AtLeastFinishedCount quests have succeeded and, for
 * each id in RequiredQuests, some quest state has that TypeId. OnStart checks once and subscribes
 * to quest-state changes and succeeded-count changes only when not yet ready; each event then
 * re-evaluates the whole condition.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using QuestsSystem;
using UnityEngine;

namespace TutorialSystem.Rules
{
    public class ActiveQuestsRule : BaseTutorialRule
    {
        public List<int> RequiredQuests;
        public int AtLeastFinishedCount;

        private IQuestsController _quests;
        private bool _isReady;

        protected override void OnStart()
        {
            _quests = Game.Controller.User.Quests;

            _isReady = CheckState();
            if (!_isReady)
            {
                _quests.States.CollectionChanged += QuestsStates_CollectionChanged;
                _quests.SucceedQuestsCount.ValueChanged += SucceedQuestsCount_ValueChanged;
            }
        }

        public override bool Update()
        {
            return _isReady;
        }
        
        protected override void OnStop()
        {
            _quests.States.CollectionChanged -= QuestsStates_CollectionChanged;
            _quests.SucceedQuestsCount.ValueChanged -= SucceedQuestsCount_ValueChanged;
        }
        
        private void SucceedQuestsCount_ValueChanged(int value)
        {
            _isReady = CheckState();
        }
        
        private void QuestsStates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions trigger a re-check; removals and replacements leave the flag as it
            // was.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                _isReady = CheckState();
            }
        }

        /// <summary>
        /// Example: with AtLeastFinishedCount 2, RequiredQuests [5,7], a succeeded count of 2 and
        /// states holding TypeIds 5 and 7, the result is true; with TypeId 7 absent it is false. An
        /// empty RequiredQuests list reduces the check to the count test.
        /// </summary>
        private bool CheckState()
        {
            if (_quests.SucceedQuestsCount.Value < AtLeastFinishedCount)
            {
                return false;
            }

            for (int i = 0; i < RequiredQuests.Count; i++)
            {
                int typeId = RequiredQuests[i];
                if( _quests.States.Any( q => q.TypeId == typeId ) == false)
                    return false;
            }

            return true;
        }
    }
}
