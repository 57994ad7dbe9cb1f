using Behaviour;
using Core.Messaging;
using UnityEngine;


/// <summary>
/// Tutorial rule that is ready while the employee max team size is greater than the current team
/// size, so 3 against 2 passes but 3 against 3 does not. It checks at start. Only when not yet
/// ready, it re-checks on team size changes, purchased-human collection changes and level-up window
/// messages from the global bus. Update returns the cached flag.
/// </summary>
public class HireEmployeeRule : BaseTutorialRule, IHandleMessage<LevelUpWindowController.LevelUpWindowMessage>
{
	private IReadOnlyProperty<int> _teamSize;
	private IReadOnlyProperty<int> _maxTeamSize;
	private bool _isReady;

	private System.Collections.ObjectModel.Extensions.IObservableReadonlyCollection<IHuman> _purchasedHumans;

	void IHandleMessage<LevelUpWindowController.LevelUpWindowMessage>.Handle(object sender, LevelUpWindowController.LevelUpWindowMessage message)
	{
		CheckState ();
	}
	
	protected override void OnStart ()
	{		
		_maxTeamSize = Game.Controller.User.Employees.MaxTeamSize;
		_teamSize = Game.Controller.User.Employees.TeamSize;
		_isReady = CheckState ();
		if (!_isReady) 
		{
			_teamSize.ValueChanged += TeamSize_ValueChanged;
			Messaging.GlobalMessageBus.Subscribe<LevelUpWindowController.LevelUpWindowMessage> (this);
			
			_purchasedHumans = Game.Controller.User.Humans.PurchasedHumans;			
			_purchasedHumans.CollectionChanged += PurchasedHumans_CollectionChanged;
		}
	}
	
	public override bool Update ()
	{
		return _isReady;
	}
	
	protected override void OnStop ()
	{
		_teamSize.ValueChanged -= TeamSize_ValueChanged;		
		// The purchased-humans list is fetched only when the rule was not ready at start, so it
		// can still be null here.
		if (_purchasedHumans != null) {
			_purchasedHumans.CollectionChanged -= PurchasedHumans_CollectionChanged;
		}
		Messaging.GlobalMessageBus.Unsubscribe<LevelUpWindowController.LevelUpWindowMessage> (this);
	}
	
	private void TeamSize_ValueChanged (int size)
	{
		CheckState ();
	}
	
	private void PurchasedHumans_CollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		CheckState ();
	}
	
	private bool CheckState ()
	{
		_isReady = _maxTeamSize.Value > _teamSize.Value;
		return _isReady;
	}
}
