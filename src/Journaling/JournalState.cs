/*
 * Serializable journal data: a list of timestamped entries, each carrying a payload.
 */
using System.Collections.Generic;

namespace Journaling
{
    public class JournalState<TData>
    {
        public List<JournalEntry<TData>> Entries;

        /// <summary>
        /// The parameterless constructor starts with an empty list rather than null, which the
        /// journal's new() constraint relies on.
        /// </summary>
        public JournalState()
        {
            this.Entries = new List<JournalEntry<TData>>();
        }

        public JournalState(List<JournalEntry<TData>> entries)
        {
            this.Entries = entries;
        }
    }

    public class JournalEntry<T>
    {
        public float TimeStamp;
        public T Data;

        public JournalEntry() { }

        /// <summary>
        /// The integer time is stored in a float field.
        /// </summary>
        public JournalEntry(int timeStamp, T data)
        {
            Data = data;
            TimeStamp = timeStamp;
        }
    }
}
