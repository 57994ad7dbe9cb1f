/// <summary>
/// Kind of a road between crossings: a plain step, a weighted city road shared by the walkers, or a
/// funnel into a sell house.
/// </summary>
public enum TypeConnection
{
	Simple,
	Distributed,
	Funnel
}
