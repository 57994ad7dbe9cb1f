/*
 * Holds the age limit, in clock seconds, after which journal entries are pruned.
 */
using System;

namespace Journaling
{
    public class JournalSettings
    {
        public Int32 EntriesOutdateTime = Int32.MaxValue;
    }    
}
