/// <summary>
/// Keeps HirePrice in step with a human's purchase flag and four stats, recomputing on every change
/// and once at construction. A purchased human costs 0; otherwise the per-stat costs are summed and
/// passed to PriceCeiling.CeilPrice.
/// </summary>
public class HumanPriceCalculator
{
	private HumanEntity _human;

	public readonly IntProperty HirePrice = new IntProperty();

	public HumanPriceCalculator(HumanEntity human)
	{
		_human = human;
		_human.Purchased.Changed += OnHumanStatsChanged;
		_human.Strength.Changed += OnHumanStatsChanged;
		_human.Speed.Changed += OnHumanStatsChanged;
		_human.Intelligence.Changed += OnHumanStatsChanged;
		_human.Charisma.Changed += OnHumanStatsChanged;
		OnHumanStatsChanged();
	}

	private void OnHumanStatsChanged()
	{
		HirePrice.Set(CalculateHirePrice(), false);
	}

	private int CalculateHirePrice()
	{
		if (_human.Purchased.Value)
		{
			return 0;
		}
		int price = GetPriceForStat(_human.Strength.Value);
		price += GetPriceForStat(_human.Speed.Value);
		price += GetPriceForStat(_human.Intelligence.Value);
		price += GetPriceForStat(_human.Charisma.Value);
		return PriceCeiling.CeilPrice(price);
	}

	private int GetPriceForStat(int statPoints)
	{
		int hirePricePerStat = GameConstants.Human.HirePricePerStat;
		int hirePriceStep = GameConstants.Human.HirePriceStep;
		// Cost rises quadratically: a stat of n costs n*(base+step*(n-1)), so with base 10 and
		// step 2 a stat of 3 costs 3*14=42, and a stat of 0 costs 0.
		return statPoints * (hirePricePerStat + hirePriceStep * (statPoints - 1));
	}
}
