/*
 * Carries the collection-change arguments of a staff change; they are read-only after
 * construction.
 */
using System.Collections.Specialized;
using Core.Messaging;

public class StaffChangedMessage
{
	public StaffChangedMessage(NotifyCollectionChangedEventArgs eventArgs)
	{
		EventArgs = eventArgs;
	}

	public NotifyCollectionChangedEventArgs EventArgs { get; private set; }
}
