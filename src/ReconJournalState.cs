/*
 * Holds the journal's event entries; the list is null until assigned.
 */
using System.Collections.Generic;

public class ReconJournalState
{
	public List<ReconEventEntry> Entries;
}
