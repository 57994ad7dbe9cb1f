/*
 * All humans, with observable subsets of purchased and found ones. Humans are looked up by name,
 * created from a saved state and a type, and destroyed with a success flag, and their stats can be
 * recalculated.
 */
using System.Collections.Generic.Extensions;
using System.Collections.ObjectModel.Extensions;

public interface IHumanPoolController
{
	IReadonlyList<IHuman> Humans { get; }
	IObservableReadonlyCollection<IHuman> PurchasedHumans { get; }
	IObservableReadonlyCollection<IHuman> FoundHumans { get; }

	IHuman GetHuman(string name);
	IHuman CreateHuman(HumanState state, HumanType type);
	bool DestroyHuman(IHuman human);
	void RecalculateHumanStats(IHuman human);
}
