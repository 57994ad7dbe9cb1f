/*
 * Pickups carry a reward from a Source to a Target; Complete takes effect once, running the
 * subclass hook and then the Completed event. The generic base hands the concrete pickup to a
 * constructor callback through its self-referencing type parameter, so XP, seed and harvest
 * pickups each receive their own type.
 */
using System;

public abstract class Pickup
{
	private bool _completed;

	public IPositionable Source { get; set; }
	public IPositionable Target { get; set; }

	public event Action Completed;

	public void Complete()
	{
		// Later calls return here, so the callback and the event each fire only once per pickup.
		if (_completed)
			return;

		_completed = true;

		OnCompleted();

		if (Completed != null) Completed();
	}

	protected abstract void OnCompleted();
}

public class Pickup<TPickup> : Pickup where TPickup : Pickup<TPickup>
{
	private readonly Action<TPickup> _onCompletedCallback;

	public Pickup(Action<TPickup> onCompleted)
	{
		_onCompletedCallback = onCompleted;
	}

	protected override void OnCompleted()
	{
		if (_onCompletedCallback != null)
			_onCompletedCallback(this as TPickup);
	}
}

public class PickupXP : Pickup<PickupXP>
{
	public readonly int XP;

	public PickupXP(int xp, Action<PickupXP> onCompleted) : base(onCompleted)
	{
		XP = xp;
	}
}

public class PickupSeed : Pickup<PickupSeed>
{
	public readonly PlantsModels.PlantStrain Strain;
	public readonly int Count;

	public PickupSeed(PlantsModels.PlantStrain strain, int count, Action<PickupSeed> onCompleted) : base(onCompleted)
	{
		Strain = strain;
		Count = count;
	}
}

public class PickupHarvest : Pickup<PickupHarvest>
{
	public readonly Harvest Harvest;

	public PickupHarvest(Harvest harvest, Action<PickupHarvest> onCompleted) : base(onCompleted)
	{
		Harvest = harvest;
	}
}
