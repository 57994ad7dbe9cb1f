/*
 * Keeps a rolling log of recon events as ReconEventEntry records and raises EntryAdded for each
 * new one. Init replaces the log with saved entries, and GetState copies it into a new list for
 * saving. AddEvent appends an entry, notifies listeners, then drops the oldest entry once the
 * count reaches kMaxLogEventRecords.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic.Extensions;
using Core.Data;
using System;
using System.Linq;

namespace GameRolesBehaviourSystem
{
	public class ReconJournal
	{
		public event Action<ReconEventEntry> EntryAdded;
        public const int kMaxLogEventRecords = 100;

		private readonly ObservableCollection<ReconEventEntry> _entries = new ObservableCollection<ReconEventEntry>();

		public IReadonlyList<ReconEventEntry> Entities
		{
			get { return _entries; }
		}

		#region Methods
		public void Init(ReconJournalState state)
		{
			_entries.Clear();
			// A null state or null Entries leaves the log empty. Loaded entries are not trimmed to
			// the cap.
			if (state != null && state.Entries != null)
			{
				foreach (var entry in state.Entries)
				{
					_entries.Add(entry);
				}
			}
		}

		public ReconJournalState GetState()
		{
			return new ReconJournalState {
				Entries = _entries.ToList()
			};
		}

		public void AddEvent(ReconEvent e, long time, int realTime)
		{
			var entry = ReconEventEntry.Create(e, time, realTime);
			_entries.Add(entry);
			if (EntryAdded != null)
			{
				// Fires before trimming, so a handler can briefly see kMaxLogEventRecords entries.
				EntryAdded(entry);
			}

			// Trims after the add. With 99 entries, one more makes 100 and the oldest is removed,
			// leaving 99.
			if (_entries.Count >= kMaxLogEventRecords)
			{
				_entries.RemoveAt(0);
			}
		}

		public ReconEventEntry GetLast()
		{
			// Returns null on an empty log.
			return _entries.Count > 0 ? _entries[_entries.Count - 1] : null;
		}

		public int GetRecordsCount()
		{
			return _entries.Count;
		}
		#endregion
	}
}
