/*
 * Tutorial rule that passes when the player holds no seed with a positive count and the wallet
 * currency is strictly above RequiredPrice, so 100 against 100 does not pass. Seed state is cached
 * in a flag refreshed from each seed's Count.Changed event and from collection changes. Money is
 * read on every Update.
 */
using System.Collections.Specialized;
using PlantsModels;
using System.Collections.ObjectModel.Extensions;

public class NoSeedsRule : BaseTutorialRule
{
	IObservableReadonlyCollection<PlantSeed> _seeds;
	
	public float RequiredPrice;
	
	bool _isReady;
	
	protected override void OnStart ()
	{
		_seeds = Game.Controller.User.Planting.Seeds;
		_isReady = CheckState ();
		
		// With no seeds held at start, no handlers are attached, so the flag stays true for this
		// run.
		if (!_isReady) {
			foreach(var seed in _seeds) {
				seed.Count.Changed += OnSeedChanged;
			}
			_seeds.CollectionChanged += OnSeedsCollectionChanged;			
		}
	}
	
	public override bool Update ()
	{
		var currentMoney = Game.Controller.User.Wallet.Currency.Value;
		var hasMoneyForSell = currentMoney > RequiredPrice;
		return _isReady && hasMoneyForSell;
	}
	
	protected override void OnStop ()
	{
		_seeds.CollectionChanged -= OnSeedsCollectionChanged;
		foreach(var seed in _seeds) {
			seed.Count.Changed -= OnSeedChanged;
		}
		
		_seeds = null;
	}
	
	private void OnSeedsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.Action == NotifyCollectionChangedAction.Add) {
			foreach (PlantSeed seed in e.NewItems) {
				seed.Count.Changed += OnSeedChanged;
			}
		} else if (e.Action == NotifyCollectionChangedAction.Remove) {
			foreach (PlantSeed seed in e.OldItems) {
				seed.Count.Changed -= OnSeedChanged;
			}
		}
		_isReady = CheckState ();
	}
	
	private void OnSeedChanged()
	{
		 _isReady = CheckState();
	}
	
	private bool CheckState()
	{
		foreach (var seed in _seeds) {
			if (seed.Count.Value > 0) {
				return false;
			}
		}
		return true;
	}
}
