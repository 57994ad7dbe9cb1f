/*
 * Tutorial rule that passes once the building under the context-resolved BuildingKey has output
 * ready: for a warehouse, a full storage container; for a grow house, a box for delivery. The
 * warehouse is checked once at start and afterwards through each container's Changed event. The
 * grow house is polled on every Update. OnStop removes the handlers and drops the cached
 * references.
 */
using Behaviour;
using Core.Data;

public class HasFullContainersInStorage : BaseTutorialRule
{
	public string BuildingKey;
	
	IBuildingController _building;
	StorageController _storage;
	GrowHouseBehaviourController _growhouse;
	bool _isDone;
	
	protected override void OnStart ()
	{
		BuildingKey = Context.EvaluateKey (BuildingKey);
		_building = Game.Controller.City.GetBuilding (BuildingKey);
		if (_building.Behaviour is WarehouseBehaviourController) {
			_storage = (_building.Behaviour as WarehouseBehaviourController).Storage;
			_isDone = HasFullContainer ();
		} else if (_building.Behaviour is GrowHouseBehaviourController) {
			_growhouse = _building.Behaviour as GrowHouseBehaviourController;
			_isDone = _growhouse.HasBoxForDelivery ();
		}

		if (_isDone) {
			return;
		}
		
		if (_storage != null) {
			for (var i = 0; i < _storage.Containers.Count; i++) {
				if (_storage.Containers [i] != null) {
					_storage.Containers[i].WeedContainer.Changed += Container_StateChanged;
				}
			}
		}
	}
	
	void Container_StateChanged (IWeedContainerController sender)
	{
		// The flag follows whichever container changed last, so a later change on a container that
		// is not full sets it back to false.
		_isDone = sender.IsFull;
	}
	
	public override bool Update ()
	{
		if (_growhouse != null) {
			_isDone = _growhouse.HasBoxForDelivery ();
		}
		return _isDone;
	}
	
	protected override void OnStop ()
	{
		if (_storage != null) {
			for (var i = 0; i < _storage.Containers.Count; i++) {
				if (_storage.Containers [i] != null) {
					_storage.Containers[i].WeedContainer.Changed -= Container_StateChanged;
				}
			}
		}
		_building = null;
		_storage = null;
		_growhouse = null;
	}
	
	bool HasFullContainer()
	{
		for (var i = 0; i < _storage.Containers.Count; i++) {
			if (_storage.Containers [i] != null &&_storage.Containers [i].WeedContainer.IsFull) {
				return true;
			}
		}
		return false;
	}
	
}
