/*
 * Wraps one candidate link for the linking list UI in one of two shapes: a grow house to a
 * warehouse, or a warehouse conveyor to a shop. Each instance fills only the Linking field that
 * matches the constructor used. IsLinked, LinkedToBuilding, UpdateData and Link each pick that
 * field by comparing _type with LinkingBuildingType.Warehouses, so the type passed in must match
 * the constructor. The nested Linking class keeps the link state as an observable bool, and it
 * reads and changes the real link through the city's DeliveryController. Callers create the data,
 * call UpdateData to sync the state, then call Link to toggle it.
 */
using UnityEngine;

public class LinkUiData 
{
	public readonly Sprite BuildingIcon;

	private readonly Linking<IGrowHouseBehaviour, IWarehouseBehaviour> _growHousesLinking;
	private readonly Linking<IWarehouseConveyor, ISellHouseBehaviour> _sellHousesLinking;
	
	/// <summary>
	/// Decides which of the two Linking fields is in use; any value other than Warehouses selects
	/// the shop branch.
	/// </summary>
	private LinkingBuildingType _type;

	/// <summary>
	/// Only the destination of the branch in use is set and the other stays null. LinkedToBuilding
	/// relies on this by reading only the field that _type picks.
	/// </summary>
	private IWarehouseBehaviour _warehouseBuilding;
	private ISellHouseBehaviour _sellhouseBuilding;
	
	public LinkUiData(
		IGrowHouseBehaviour buildingLinkFrom,
		IWarehouseBehaviour buildingLinkTo,
		LinkingBuildingType type,
		Sprite icon)
	{
		BuildingIcon = icon;
		_growHousesLinking = Linking<IGrowHouseBehaviour, IWarehouseBehaviour>.Create(buildingLinkFrom, buildingLinkTo, type);
		_type = type;
		_sellhouseBuilding = null;
		_warehouseBuilding = buildingLinkTo;
	}

	public LinkUiData(
		IWarehouseConveyor buildingLinkFrom,
		ISellHouseBehaviour buildingLinkTo,
		LinkingBuildingType type,
		Sprite icon)
	{
		BuildingIcon = icon;
		_sellHousesLinking = Linking<IWarehouseConveyor, ISellHouseBehaviour>.Create(buildingLinkFrom, buildingLinkTo, type);
		_type = type;
		_sellhouseBuilding = buildingLinkTo;
		_warehouseBuilding = null;
	}
	
	public LinkingBuildingType LinkingBuildingType { get { return _type; } }
	
	/// <summary>
	/// Returns the observable state of the branch in use, so subscribers see every change made by
	/// that Linking's UpdateData and Link.
	/// </summary>
	public IReadOnlyProperty<bool> IsLinked { get { return _type == LinkingBuildingType.Warehouses ? _growHousesLinking.IsLinked : _sellHousesLinking.IsLinked; } }

	public Linking<IGrowHouseBehaviour, IWarehouseBehaviour> GrowHousesLinking { get { return _growHousesLinking; } }

	public Linking<IWarehouseConveyor, ISellHouseBehaviour> SellHousesLinking { get { return _sellHousesLinking; } }

	public IBuildingController LinkedToBuilding
	{
		get 
		{
			// The window reads this to show the destination building's name and corporation in its
			// header.
			return _type == LinkingBuildingType.Warehouses ? _warehouseBuilding.Building : _sellhouseBuilding.Building;
		} 
	}
	
	public static LinkUiData Create(
		IGrowHouseBehaviour buildingLinkFrom,
		IWarehouseBehaviour buildingLinkTo,
		LinkingBuildingType type,
		Sprite icon) 
	{
		return new LinkUiData(buildingLinkFrom, buildingLinkTo, type, icon);
	}
	
	public static LinkUiData Create(
		IWarehouseConveyor buildingLinkFrom,
		ISellHouseBehaviour buildingLinkTo,
		LinkingBuildingType type,
		Sprite icon) 
	{
		return new LinkUiData(buildingLinkFrom, buildingLinkTo, type, icon);
	}
	
	public void UpdateData() 
	{
		if (_type == LinkingBuildingType.Warehouses) 
		{
			_growHousesLinking.UpdateData();
		} 
		else 
		{
			_sellHousesLinking.UpdateData();
		}
	}
	
	/// <summary>
	/// Toggles the branch in use: it unlinks if the cached state is linked and links otherwise; see
	/// Linking.Link.
	/// </summary>
	public void Link() 
	{
		if (_type == LinkingBuildingType.Warehouses) 
		{
			_growHousesLinking.Link();
		} 
		else 
		{
			_sellHousesLinking.Link();
		}
	}

	/// <summary>
	/// Holds one source/destination pair and a cached linked flag. The generic parameters only type
	/// the stored references. Every delivery call casts them back with as, so a source of the wrong
	/// interface reaches the controller as null.
	/// </summary>
	public class Linking<TLinkSource, TDestination> where TLinkSource : class where TDestination : class
	{
		private readonly TLinkSource _buildingLinkFrom;
		private readonly TDestination _buildingLinkTo;
		private readonly LinkingBuildingType _type;
		
		/// <summary>
		/// Starts false and stays false until UpdateData or a successful Link sets it.
		/// </summary>
		private readonly Property<bool> _isLinked;
		
		public Linking(
			TLinkSource buildingLinkFrom,
			TDestination buildingLinkTo,
			LinkingBuildingType type)
		{
			_buildingLinkFrom = buildingLinkFrom;
			_buildingLinkTo = buildingLinkTo;
			_type = type;
			_isLinked = new Property<bool>();
		}
		
		public IReadOnlyProperty<bool> IsLinked { get { return _isLinked; } }
		
		public TLinkSource BuildingLinkFrom { get { return _buildingLinkFrom; } }
		
		public TDestination BuildingLinkTo { get { return _buildingLinkTo; } }
		
		public static Linking<TLinkSource, TDestination> Create(
			TLinkSource buildingLinkFrom,
			TDestination buildingLinkTo,
			LinkingBuildingType type) 
		{
			return new Linking<TLinkSource, TDestination>(buildingLinkFrom, buildingLinkTo, type);
		}

		/// <summary>
		/// Asks the delivery controller which destination the source is linked to. The flag becomes
		/// true only when that destination is this very _buildingLinkTo; the comparison is by
		/// reference because both types are constrained to class. A source that is linked
		/// elsewhere, or not linked at all, gives false.
		/// </summary>
		public virtual void UpdateData() 
		{
			var link = default(TDestination);

			if (_type == LinkingBuildingType.Warehouses) 
			{
				link = (TDestination)Game.Controller.City.DeliveryController.GrowhouseToWarehouse.GetLink(_buildingLinkFrom as IGrowHouseBehaviour);
			} 
			else 
			{
				link = (TDestination)Game.Controller.City.DeliveryController.ConveyorToSellhouse.GetLink(_buildingLinkFrom as IWarehouseConveyor);
			}

			if (link != null && link == _buildingLinkTo) 
			{
				_isLinked.Set(true, false);
				return;
			}

			_isLinked.Set(false, false);
		}
		
		/// <summary>
		/// Acts on the cached flag rather than a fresh query, so UpdateData should run first. The
		/// flag flips only when the controller's Link or Unlink returns true; on failure it keeps
		/// its old value.
		/// </summary>
		public virtual void Link() 
		{
			if (_isLinked.Value) 
			{
				var t = false;
				if (_type == LinkingBuildingType.Warehouses) 
				{
					t = UnlinkGrowFromWarehouse();
				} 
				else 
				{
					t = UnlinkConveyorFromSellHouse();
				}

				if (t) 
				{
					_isLinked.Set(false, false);
				}
			} 
			else 
			{
				var p = false;
				if (_type == LinkingBuildingType.Warehouses) 
				{
					p = LinkGrowToWarehouse();
				} 
				else 
				{
					p = LinkConveyorToSellHouse();
				}

				if (p) 
				{
					_isLinked.Set(true, false);
				}
			}
		}
		
		private bool UnlinkGrowFromWarehouse() 
		{
			return Game.Controller.City.DeliveryController.GrowhouseToWarehouse.Unlink(_buildingLinkFrom as IGrowHouseBehaviour);
		}

		private bool LinkGrowToWarehouse() 
		{
			return Game.Controller.City.DeliveryController.GrowhouseToWarehouse.Link(_buildingLinkFrom as IGrowHouseBehaviour, _buildingLinkTo as IWarehouseBehaviour);
		}

		private bool LinkConveyorToSellHouse() 
		{
			return Game.Controller.City.DeliveryController.ConveyorToSellhouse.Link(_buildingLinkFrom as IWarehouseConveyor, _buildingLinkTo as ISellHouseBehaviour);
		}

		private bool UnlinkConveyorFromSellHouse() 
		{
			return Game.Controller.City.DeliveryController.ConveyorToSellhouse.Unlink(_buildingLinkFrom as IWarehouseConveyor);
		}

	}
}
