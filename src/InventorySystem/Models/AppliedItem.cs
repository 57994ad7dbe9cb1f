/*
 * Tracks one used item with a limited lifetime, counting its remaining seconds down through a
 * GameTimer and raising EndedUse when time runs out. StartUse stamps the start time, ContinueUse
 * resumes from that time after a pause or a reload, and GetState with the static Restore save and
 * rebuild an item from its type id and start time. Items whose type has no positive TimeToLive are
 * not usable, and the use methods return without doing anything for them.
 */
using System;
using Extensions;
using GameConstants;
using UnityEngine;

namespace InventorySystem.Models
{
    public class AppliedItem  
    {
        public readonly ItemType Type;
        /// <summary>
        /// Starts at the full TimeToLive and is updated on each timer tick and whenever use
        /// resumes.
        /// </summary>
        public readonly FloatProperty LeftTimeToLive = new FloatProperty();

        private readonly GameTimer _gameTimer = new GameTimer();
        
        private bool _using;
        private DateTime _startTime;
        /// <summary>
        /// End time derived from the start time; the tick handler measures the remaining seconds
        /// against it.
        /// </summary>
        private DateTime _endime;
        
        internal AppliedItem(ItemType type)
        {
            Type = type;
            _gameTimer.OnTimerEndedEvent += Timer_OnTimerEndedEvent;
            _gameTimer.OnTimeChangedEvent += Timer_OnTimeChangedEvent;
            LeftTimeToLive.Set(type.TimeToLive);
        }

        public event Action<AppliedItem> EndedUse;

        public bool Usable { get { return Type.TimeToLive > 0; } }

        /// <summary>
        /// A small tolerance, so a float left just above zero still counts as expired.
        /// </summary>
        public bool Expired { get { return Usable && LeftTimeToLive.Value <= 0.00001f; } }

        public DateTime StartTime { get { return _startTime; } }
        
        public void StartUse()
        {
            // A second StartUse during use does nothing, so repeated calls cannot move the start
            // time forward.
            if (!Usable || _using) return;

            _gameTimer.Stop();
            _gameTimer.Reset();

            _startTime = DateTime.Now;
            _endime = _startTime.AddSeconds(Type.TimeToLive);

            _using = true;
            var timeInterval = GameTimer.GetRemainingTime(_startTime, Type.TimeToLive);
            _gameTimer.Start(timeInterval);
        }

        /// <summary>
        /// Also unsubscribes both handlers, so after this the timer sends no more ticks and
        /// EndedUse is not raised through it.
        /// </summary>
        public void StopUse()
        {
            _gameTimer.Stop();
            _gameTimer.OnTimerEndedEvent -= Timer_OnTimerEndedEvent;
            _gameTimer.OnTimeChangedEvent -= Timer_OnTimeChangedEvent;
        }

        public void ContinueUse()
        {
            if (!Usable || !_using) return;

            var timeInterval = GameTimer.GetRemainingTime(_startTime, Type.TimeToLive);
            // A negative interval means the lifetime passed while the item was not being timed, so
            // it ends at once instead of restarting the timer.
            if (timeInterval.TotalMilliseconds < 0)
            {
                LeftTimeToLive.Set(0f);
                _gameTimer.Stop();
                _gameTimer.Reset();
                if (EndedUse != null) EndedUse(this);
                return;
            }

            LeftTimeToLive.Set((float)timeInterval.TotalSeconds);
            _gameTimer.Stop();
            _gameTimer.Reset();
            _gameTimer.Start(timeInterval);
        }
        
        public static AppliedItem Restore(AppliedItemState state, IInventoryController inventory)
        {
            if (state == null) return null;
            // Returns null when the saved id no longer maps to an item type.
            var type = inventory.GetItemType(state.ItemName);
            if (type == null) return null;
            var item = new AppliedItem(type);
            item.Restore(state.StartTime);
            return item;
        }

        public AppliedItemState GetState()
        {
            var state = new AppliedItemState
            {
                ItemName = Type.Id,
                StartTime = StartTime
            };

            return state;
        }

        private void Restore(DateTime startTime)
        {
            _startTime = startTime;
            _endime = _startTime.AddSeconds(Type.TimeToLive);

            _using = true;
            ContinueUse();
        }

        private void Timer_OnTimeChangedEvent(float time)
        {
            // With a 60 second lifetime, a tick 45 seconds after start sets 15; ticks at or after
            // the end time leave the value to the ended handler.
            var timeInterval = _endime - DateTime.Now;
            if (timeInterval.TotalSeconds > 0)
            {
                LeftTimeToLive.Set((float) timeInterval.TotalSeconds);
            }
        }

        private void Timer_OnTimerEndedEvent()
        {
            LeftTimeToLive.Set(0f);
            _gameTimer.Stop();
            if (EndedUse != null) EndedUse(this);
        }

        public override string ToString()
        {
            return "AppliedItem: " + (Type == null ? "<null>" : Type.ToString());
        }
    }
}
