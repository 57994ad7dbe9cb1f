/*
 * Keeps a time-ordered list of entries, each stamped with the game's real-seconds clock, and lets
 * derived journals add entries and query them by time range. AddEntry appends at the current time
 * and then removes entries older than Settings.EntriesOutdateTime. The range scans assume
 * ascending timestamps, which appending keeps as long as the clock never goes back. The entry list
 * is shared by reference with the state given to Init and returned from GetState.
 */
using System;
using System.Collections.Generic;
using DependecyInjection;

namespace Journaling
{
    public abstract class GameEventsJournal<TState, TData> : IDeInitializable, IController<TState, JournalSettings>, IStateOwner<TState> where TState : JournalState<TData>, new()
    {
        protected List<JournalEntry<TData>> _entries;

        protected GameEventsJournal() { }

        void IController<TState, JournalSettings>.Init(TState state, JournalSettings settings)
        {
            // A null state or entry list starts an empty journal. Otherwise the saved list itself
            // is adopted, not copied.
            _entries = (state == null || state.Entries == null) ? new List<JournalEntry<TData>>() : state.Entries;
            Settings = settings ?? new JournalSettings();
            OnInit();
        }

        TState IStateOwner<TState>.GetState()
        {
            TState state = new TState();
            // The returned state holds the live list, so a later DeInit clear also empties it.
            state.Entries = this._entries;

            return state;
        }

        protected IGameTime Time
        {
            // The clock is resolved again on each access.
            get { return DependencyResolver<IGameTime>.Resolve(); }
        }
        
        protected JournalSettings Settings { get; private set; }

        public IController<TState, JournalSettings> AsController() { return this; }

        public void DeInit()
        {
            _entries.Clear();
        }

        public IEnumerable<JournalEntry<TData>> GetEntries()
        {
            // Returns everything stamped from 0 up to now inclusive.
            return GetEntriesInRange(0, Time.RealSeconds.Value);
        }

        public IEnumerable<JournalEntry<TData>> GetEntriesInRange(Int32 timePeriod)
        {
            // For example, if now is 500 and the period is 60, this returns entries stamped 440 to
            // 500 inclusive.
            Int32 fromDate = Time.RealSeconds.Value;
            return GetEntriesInRange(fromDate - timePeriod, fromDate);
        }

        public IEnumerable<JournalEntry<TData>> GetEntriesInRange(Int32 from, Int32 to)
        {
            // This is an iterator, so the check and the scan run only when the result is
            // enumerated.
            if (!IsInTimeRange(from, to)) yield break;

            Int32 indexFrom = 0;

            while (indexFrom < _entries.Count && _entries[indexFrom].TimeStamp < from)
            {
                indexFrom++;
            }

            while (indexFrom < _entries.Count && _entries[indexFrom].TimeStamp <= to)
            {
                yield return _entries[indexFrom];
                indexFrom++;
            }
        }

        protected void DeleteRange(Int32 from, Int32 to)
        {
            if (!IsInTimeRange(from, to)) return;

            Int32 indexFrom = 0;

            while (indexFrom < _entries.Count && _entries[indexFrom].TimeStamp < from)
            {
                indexFrom++;
            }

            Int32 indexTo = indexFrom;

            while (indexTo < _entries.Count && _entries[indexTo].TimeStamp <= to)
            {
                indexTo++;
            }

            if (indexFrom == indexTo) return;

            _entries.RemoveRange(indexFrom, indexTo - indexFrom);
        }

        protected void AddEntry(TData data)
        {
            Int32 currentTime = Time.RealSeconds.Value;
            JournalEntry<TData> newEntry = new JournalEntry<TData>(currentTime, data);
            _entries.Add(newEntry);

            // For example, at time 1000 with an outdate time of 300, entries stamped at or below
            // 700 are removed. With the default MaxValue the cutoff lies below any non-negative
            // stamp, so nothing is removed.
            DeleteRange(Int32.MinValue, currentTime - Settings.EntriesOutdateTime);
        }

        /// <summary>
        /// Journal initialization
        /// </summary>
        protected virtual void OnInit() { }
        
        private Boolean IsInTimeRange(Int32 from, Int32 to)
        {
            if (_entries.Count <= 0) return false;
            if (from > to) return false;

            // Returns false when the journal is empty, when from is after to, or when the range
            // misses the span between the first and last stamps.
            return (from <= _entries[_entries.Count - 1].TimeStamp && to >= _entries[0].TimeStamp);
        }

        /// <summary>
        /// Search "from" entries score
        /// </summary>
        private Int32 IndexFrom(Int32 value, Int32 min, Int32 max)
        {
            while (min <= max)
            {
                Int32 guess = (min + max) / 2;

                if (_entries[guess].TimeStamp >= value)
                    max = guess - 1;
                else if (_entries[guess].TimeStamp < value)
                    min = guess + 1;
            }

            return max;
        }

        /// <summary>
        /// Search "to" entries score
        /// </summary>
        private Int32 IndexTo(Int32 value, Int32 min, Int32 max)
        {
            while (min <= max)
            {
                Int32 guess = (min + max) / 2;

                if (_entries[guess].TimeStamp <= value)
                    max = guess - 1;
                else if (_entries[guess].TimeStamp > value)
                    min = guess + 1;
            }

            return max;
        }
    }
}
