/*
 * Keeps one journal entry per strain recording its last market share change. Entries are driven by
 * MarketDemandShareChangedMessage from the global message bus, which the journal subscribes to in
 * OnInit. A change that leaves the share above zero replaces the strain's entry with a new one
 * timestamped from Time.RealSeconds. A share of zero or less removes the strain's entries.
 */
using System.Collections.Generic;
using Core.Messaging;

namespace Journaling
{
    public class MarketDemandEntry
    {
        public  string Strain;
        public float MarketShareDelta;
        
        public MarketDemandEntry(string strain, float shareDelta)
        {
            Strain = strain;
            MarketShareDelta = shareDelta;
        }
    }
    public class MarketDemandsJournalState : JournalState<MarketDemandEntry>
    {
        public MarketDemandsJournalState()
        {
        }
    }

    public class MarketDemandsJournal :
        GameEventsJournal<MarketDemandsJournalState, MarketDemandEntry>,
        IHandleMessage<MarketDemandShareChangedMessage>
    {
        public MarketDemandsJournal() : base()
        {
        }
        
        void IHandleMessage<MarketDemandShareChangedMessage>.Handle(object sender, MarketDemandShareChangedMessage message)
        {
            var entryData = new MarketDemandEntry(message.MarketDemand.Strain.StrainName, message.MarketShareDelta);
            
            // Strains whose market share dropped to zero or below are removed from the journal
            // instead of being recorded.
            if (message.MarketDemand.MarketShare.Value > 0)
            {
                AddEntryDemand(entryData);
            }
            else
            {
                DeleteByData(entryData);
            }
        }

        protected override void OnInit()
        {
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe(this);
        }

        public IEnumerable<MarketDemandEntry> GetAverageMarketShare()
        {
            var result = new Dictionary<string, MarketDemandEntry>();
            // Later entries overwrite earlier ones for the same strain, so the result holds one
            // copy per strain. New objects are returned, so callers cannot change the stored
            // entries.
            foreach (var entry in _entries)
            {
                var val = new MarketDemandEntry(entry.Data.Strain, entry.Data.MarketShareDelta);
                result[val.Strain] = val;
                val.MarketShareDelta = entry.Data.MarketShareDelta;
        
            }

            return result.Values;
        }

        private void AddEntryDemand(MarketDemandEntry data)
        {
            // Removing first keeps at most one entry per strain.
            DeleteByData(data);

            var timeNow = Time.RealSeconds.Value;
            var newEntry = new JournalEntry<MarketDemandEntry>(timeNow, data);
            _entries.Add(newEntry);
        }

        private void DeleteByData(MarketDemandEntry data)
        {
            // Matches by strain name only, so the delta in data plays no part.
            _entries.RemoveAll(s =>s.Data.Strain == data.Strain);
        }
    }
}
