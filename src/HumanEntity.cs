/*
 * Models one person in the game as a set of observable properties: post, life points, position,
 * suit, hand item, four stats, and the purchased, found, new and open flags. A human is built
 * through Create, either from a saved HumanState or from a bare HumanType, and is written back out
 * through GetState. Applied items feed the model in two ways: their buffs modify the stats, and
 * their assignment sets the suit or the hand item. Usable items also remove themselves through
 * item_EndedUse when their use ends. DeInit detaches those item handlers and deactivates the
 * behaviour.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel.Extensions;
using Celebrities;
using Core.Messaging;
using DependecyInjection;
using InventorySystem;
using InventorySystem.Models;
using PurchaseSystem;
using UnityEngine;

public partial class HumanEntity : IDeInitializable, IPausable, IPositionable, IDemandUser, IHuman,
	ISelectable<IHuman>, IPricePurchasable, IController<HumanState, HumanType, CelebrityData>, IStateOwner<HumanState>
{
	/// <summary>
	/// These owner-typed properties are created in the constructor with this as owner, so their
	/// change notifications carry the human; the pool controller relies on this when it casts the
	/// sender back to HumanEntity.
	/// </summary>
	readonly BoolProperty<IHuman> _enabled;
		
	readonly Property<HumanCharacteristic.Post, IHuman> _post;
	readonly Property<int, IHuman> _lifePount;

	/// <summary>
	/// When this is non-null, CreateDemandContext returns it instead of asking the factory.
	/// </summary>
	IDemandContext _overriddenDemandContext;

	readonly BoolProperty<IHuman> _purchased;
	readonly BoolProperty<IHuman> _found;
	readonly BoolProperty<IHuman> _selected;

	readonly BoolProperty<IHuman> _isNew;
	readonly BoolProperty<IHuman> _isOpen;

	readonly HumanPriceCalculator _priceCalc;

	/// <summary>
	/// This name is shown only when there is no CelebrityData; an empty value falls back to
	/// Type.Id. It is saved in GetState.
	/// </summary>
	string _userDefinedName;
		
	readonly Property<GameConstants.Human.States> _currentState = new Property<GameConstants.Human.States>();
	readonly Vector3Property _position = new Vector3Property();
	readonly BoolProperty _waitDestroy = new BoolProperty();
	readonly IntProperty _strength = new IntProperty();
	readonly IntProperty _speed = new IntProperty();
	readonly IntProperty _intelligence = new IntProperty();
	readonly IntProperty _charisma = new IntProperty();
	readonly Demand _demand = new Demand();
	readonly StringProperty _suit = new StringProperty();
	readonly StringProperty _handItem = new StringProperty();
	readonly ObservableCollection<AppliedItem> _items = new ObservableCollection<AppliedItem>();

	/// <summary>
	/// The constructor is private, so instances come only from Create, which runs Init straight
	/// after construction.
	/// </summary>
	HumanEntity()
	{
		_enabled = new BoolProperty<IHuman>(this);
		_selected = new BoolProperty<IHuman>(this);
		_purchased = new BoolProperty<IHuman>(this);
		_found = new BoolProperty<IHuman>(this);
		_post = new Property<HumanCharacteristic.Post, IHuman>(this);
		_lifePount = new Property<int, IHuman>(this);
		_isNew = new BoolProperty<IHuman>(this);
		_isOpen = new BoolProperty<IHuman>(this);
		_priceCalc = new HumanPriceCalculator(this);
		_userDefinedName = string.Empty;
	}
}

public partial class HumanEntity
{
	public event Action OnPause;
	public event Action OnResume;

	IReadOnlyProperty<bool> ISelectable.IsSelected
	{
		get { return _selected; }
	}

	IReadOnlyProperty<bool, IHuman> ISelectable<IHuman>.IsSelected
	{
		get { return _selected; }
	}

	IDemand IHuman.Demand
	{
		get { return _demand; }
	}

	/// <summary>
	/// The purchase price is the calculator's integer hire price, widened to float.
	/// </summary>
	float IPricePurchasable.Price
	{
		get { return HirePrice.Value; }
	}

	string IPurchasable.ProductId
	{
		get { return Type.Id; }
	}

	public string Id
	{
		get { return Type.Id; }
	}

	public string GameRoleDescription
	{
		get { return GetGameRole(); }
	}

	public HumanType Type
	{
		get;
		private set;
	}

	public string DisplayName
	{
		get;
		private set;
	}

	public IReadOnlyProperty<bool, IHuman> Enabled
	{
		get { return _enabled; }
	}

	public CelebrityData CelebrityData
	{
		get;
		private set;
	}

	public IObservableReadonlyCollection<AppliedItem> Items
	{
		get { return _items; }
	}

	public Vector3Property Position
	{
		get { return _position; }
	}

	public IReadOnlyProperty<HumanCharacteristic.Post, IHuman> Post
	{
		get { return _post; }
	}

	public IReadOnlyProperty<int, IHuman> LifePoint
	{
		get { return _lifePount; }
	}

	public BoolProperty WaitDestroy
	{
		get { return _waitDestroy; }
	}

	public IReadOnlyProperty<int> HirePrice
	{
		get { return _priceCalc.HirePrice; }
	}

	public IReadOnlyProperty<int> Strength
	{
		get { return _strength; }
	}

	public IReadOnlyProperty<int> Speed
	{
		get { return _speed; }
	}

	public IReadOnlyProperty<int> Intelligence
	{
		get { return _intelligence; }
	}

	public IReadOnlyProperty<int> Charisma
	{
		get { return _charisma; }
	}

	public IReadOnlyProperty<string> Suit
	{
		get { return _suit; }
	}

	public IReadOnlyProperty<string> HandItem
	{
		get { return _handItem; }
	}

	public Demand Demand
	{
		get { return _demand; }
	}

	public IHumanBehaviour Behaviour { get; private set; }

	/// <summary>
	/// A human can be purchased only if all three hold: it is a celebrity, it has data, and that
	/// data has PurchaseEnabled set.
	/// </summary>
	public bool CanBePurchased
	{
		get
		{
			return (Type.Recognition == HumanCharacteristic.Recognition.Celebrity) &&
			       (CelebrityData != null) && CelebrityData.PurchaseEnabled;
		}
	}

	public IReadOnlyProperty<bool, IHuman> Purchased
	{
		get { return _purchased; }
	}

	public IReadOnlyProperty<bool, IHuman> Found
	{
		get { return _found; }
	}

	public IReadOnlyProperty<bool, IHuman> IsNew
	{
		get { return _isNew; }
	}

	public IReadOnlyProperty<bool, IHuman> IsOpen
	{
		get { return _isOpen; }
	}

	public IReadOnlyProperty<GameConstants.Human.States> State
	{
		get { return _currentState; }
	}

	public void SetBehaviour(IHumanBehaviour behaviour)
	{
		Behaviour = behaviour;
	}
}

//init & deinit
public partial class HumanEntity
{
	public static HumanEntity Create(HumanState state, HumanType type, CelebrityData celData)
	{
		HumanEntity h = new HumanEntity();
		h.Init(state, type, celData);

		return h;
	}

	public static HumanEntity Create(HumanType type, CelebrityData celData)
	{
		HumanEntity h = new HumanEntity();
		h.Init(type, celData);

		return h;
	}

	/// <summary>
	/// Restores the human from a saved state. Type must be assigned first, because the recognition
	/// check and UpdateDisplayName both read it.
	/// </summary>
	public void Init(HumanState state, HumanType type, CelebrityData data)
	{
		Type = type;

		_post.Set(state.Post);
		_position.Set(state.Position);
		SetSuit(state.CurrentSuit);
		_purchased.Set(state.Purchased, false);
		_found.Set(state.Found, false);
		_isNew.Set(state.IsNew, false);
		_isOpen.Set(state.IsOpen, false);

		// Celebrity data is kept only for celebrity recognition. Any other human gets null here,
		// so its display name comes from the user-defined name or from Type.Id.
		CelebrityData = (Type.Recognition == HumanCharacteristic.Recognition.Celebrity) ? data : null;
		_userDefinedName = state.UserDefinedName;
		UpdateDisplayName();

		IInventoryController inventoryController = DependencyResolver<IInventoryController>.Resolve();
		if (state.Items != null)
		{
			for (int i = 0; i < state.Items.Count; ++i)
			{
				AppliedItemState itemState = state.Items[i];
				// Restore may return null, and such items are skipped. Each restored item is
				// subscribed and resumed with ContinueUse rather than started again.
				AppliedItem item = AppliedItem.Restore(itemState, inventoryController);
				if (item == null) continue;

				_items.Add(item);
				item.EndedUse += item_EndedUse;
				item.ContinueUse();
			}
		}

		if (state.Behaviour != null)
			Behaviour = state.Behaviour.CreateBehaviour(this);

		// The hand item and the stats both derive from _items, so they are recomputed only after
		// all items are restored.
		UpdateHandItem();
		UpdateStats();
	}

	/// <summary>
	/// Unhooks every item's EndedUse, disposes the collection, then deactivates the behaviour if
	/// there is one.
	/// </summary>
	public void DeInit()
	{
		for (int i = 0; i < _items.Count; i++)
			_items[i].EndedUse -= item_EndedUse;

		_items.Dispose();

		if (Behaviour != null)
			Behaviour.Deactivate();
	}

	/// <summary>
	/// Unlike the state-based Init, this overload keeps celData whatever the recognition is, and it
	/// leaves the suit null.
	/// </summary>
	public void Init(HumanType type, CelebrityData celData)
	{
		if (type == null) throw new ArgumentNullException("type");

		Type = type;
		CelebrityData = celData;
		UpdateDisplayName();
		UpdateStats();
		SetSuit(null);
	}
}

public partial class HumanEntity
{
	public void SetPosition(Vector3 pos)
	{
		_position.Set(pos);
	}

	/// <summary>
	/// Throws if the human is already purchased or is not a celebrity. Purchasing also marks the
	/// human found, which the pool's Found listener picks up.
	/// </summary>
	public void SetPurchased()
	{
		if (_purchased.Value) throw new InvalidOperationException("Human has been purchased already!");
		if (Type.Recognition != HumanCharacteristic.Recognition.Celebrity)
			throw new InvalidOperationException("Cannot purchase non-celebrity!");

		_purchased.Set(true);
		_found.Set(true);
	}

	/// <summary>
	/// Acts only when Set returns true. If the human has just become enabled and its demand has no
	/// Strain yet, the demand controller fills it in.
	/// </summary>
	public void SetEnabled(bool enabled)
	{
		if (_enabled.Set(enabled))
		{
			if (_enabled.Value && Demand.Strain == null)
			{
				var demandController = DependencyResolver<IDemandController>.Resolve();
				demandController.UpdateDemand(this);
			}
		}
	}

	public void UpdateDemand()
	{
		var demandController = DependencyResolver<IDemandController>.Resolve();
		demandController.UpdateDemand(this);
	}

	/// <summary>
	/// Acts only when selecting a celebrity and Set returns true. The first selection of an unfound
	/// celebrity marks it found and grants CelebrityFound experience. Every such selection posts
	/// the message, flagging whether the celebrity was just found.
	/// </summary>
	public void Select(bool value)
	{
		if (_selected.Set(value))
		{
			if (value && Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
			{
				var celebrityIsUnfound = false;

				if (_found.Value == false)
				{
					_found.Set(true);

					celebrityIsUnfound = true;

					var exp = DependencyResolver<IExperienceController>.Resolve();
					exp.AddExperianceViaPickup(this, ExperienceType.CelebrityFound);
				}

				Messaging.GlobalMessageBus.Post(this, new SelectCelebrityMessage(DisplayName, celebrityIsUnfound));
			}
		}
	}

	public void SetPost(HumanCharacteristic.Post post, bool isForced = false)
	{
		// Once the post is RadioWorker it never changes again, even with isForced.
		if (_post.Value == HumanCharacteristic.Post.RadioWorker) return;
		_post.Set(post, isForced);
	}

	public void SetState(GameConstants.Human.States state)
	{
		_currentState.Set(state);
	}

	public void SetSuit(string suit)
	{
		// Suits are stored in lowercase invariant form; null and empty values pass through
		// unchanged.
		if (!string.IsNullOrEmpty(suit))
			suit = suit.ToLowerInvariant();

		_suit.Set(suit);
	}

	/// <summary>
	/// Item states are saved in list order. Behaviour state is included only when a behaviour is
	/// set.
	/// </summary>
	public HumanState GetState()
	{
		var itemsState = new System.Collections.Generic.List<AppliedItemState>(_items.Count);
		for (int i = 0; i < _items.Count; ++i)
			itemsState.Add(_items[i].GetState());
		var state = new HumanState
		{
			TypeId = Type.Id,
			Position = _position.Value,
			Post = _post.Value,
			Items = itemsState,
			Purchased = _purchased.Value,
			Found = _found.Value,
			CurrentSuit = _suit.Value,
			IsNew = _isNew.Value,
			IsOpen = _isOpen.Value,
			UserDefinedName = _userDefinedName
		};

		if (Behaviour != null)
			state.Behaviour = Behaviour.GetState();

		return state;
	}
}

public partial class HumanEntity
{
	public void OverideDemandContext(IDemandContext demand)
	{
		_overriddenDemandContext = demand;
	}

	public IDemandContext CreateDemandContext()
	{
		if (_overriddenDemandContext != null)
			return _overriddenDemandContext;

		var demandContextFactory = DependencyResolver<IDemandContextFactory>.Resolve();
		return demandContextFactory.CreateDemandContext(_demand);
	}

	public void SetUserDefinedName(string name)
	{
		_userDefinedName = name;
		UpdateDisplayName();
	}

	private void UpdateDisplayName()
	{
		DisplayName = (CelebrityData != null)
			? CelebrityData.Name
			: (string.IsNullOrEmpty(_userDefinedName) ? Type.Id : _userDefinedName);
	}

	/// <summary>
	/// Each stat starts from the type's base value, may be changed by each item's matching buff,
	/// and is then clamped to 0–10. For example, if base strength 8 is raised by buffs to 12, the
	/// property is set to 12 and then clamped to 10.
	/// </summary>
	public void UpdateStats()
	{
		int intelligence = Type.Intelligence;
		int charisma = Type.Charisma;
		int strength = Type.Strength;
		int speed = Type.Speed;

		foreach (var item in _items)
		{
			item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_AddIntelligence, ref intelligence, false);
			item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_AddCharisma, ref charisma, false);
			item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_AddStrength, ref strength, false);
			item.Type.Buffs.TryAffectValue(GameConstants.BuffTypes.Item_AddSpeed, ref speed, false);
		}

		_intelligence.Set(intelligence, false);
		_charisma.Set(charisma, false);
		_strength.Set(strength, false);
		_speed.Set(speed, false);

		_strength.Clamp(0, 10);
		_speed.Clamp(0, 10);
		_intelligence.Clamp(0, 10);
		_charisma.Clamp(0, 10);
	}

	//inventory
	public void AddItem(AppliedItem item)
	{
		// Adding the same item twice throws.
		if (_items.Contains(item))
			throw new InvalidOperationException("Cannot add same item multiple times!");

		if (item.Usable)
		{
			// An expired usable item is dropped silently and never added.
			if (item.Expired)
				return;

			item.StartUse();
			item.EndedUse += item_EndedUse;
		}

		_items.Add(item);

		// A clothing assignment takes precedence: an item that allows both clothes and hand only
		// sets the suit.
		if (item.Type.Assignment.CanAssignToHumanClothes)
		{
			SetSuit(item.Type.OutfitConfig);
		}
		else if (item.Type.Assignment.CanAssignToHumanHand)
		{
			_handItem.Set(item.Type.HandItemSettings);
		}

		UpdateStats();
	}

	public void RemoveItem(AppliedItem item)
	{
		// Removing an item that is not held does nothing.
		if (!_items.Remove(item))
			return;

		item.EndedUse -= item_EndedUse;
		item.StopUse();

		if (item.Type.Assignment.CanAssignToHumanClothes)
		{
			// Removing clothing resets the suit to null instead of restoring an earlier outfit.
			SetSuit(null);
		}
		else if (item.Type.Assignment.CanAssignToHumanHand)
		{
			_handItem.Set(null);
		}
		UpdateStats();
	}

	/// <summary>
	/// The delta is subtracted, so a delta of 3 takes 10 points to 7, and a negative delta adds
	/// points.
	/// </summary>
	public void UpdateLifePoint(int deltaPoints)
	{
		_lifePount.Set(_lifePount.Value - deltaPoints);
	}

	public void SetLifePoint(int points)
	{
		_lifePount.Set(points);
	}

	/// <summary>
	/// RemoveItem unhooks the handler again; removing a delegate that is no longer attached has no
	/// effect.
	/// </summary>
	void item_EndedUse(AppliedItem item)
	{
		item.EndedUse -= item_EndedUse;
		this.RemoveItem(item);
	}

	/// <summary>
	/// The last hand-assignable item in the list wins; with none, the hand item becomes null.
	/// </summary>
	void UpdateHandItem()
	{
		string handItem = null;
		for (int i = 0; i < _items.Count; i++)
		{
			var item = _items[i];
			if (item.Type.Assignment.CanAssignToHumanHand)
				handItem = item.Type.HandItemSettings;
		}
		_handItem.Set(handItem);
	}

	string GetGameRole()
	{
		if (Type.Recognition == HumanCharacteristic.Recognition.Celebrity)
		{
			return "Celebrity";
		}
		if (Type.Recognition == HumanCharacteristic.Recognition.Common)
		{
			return "Citizen";
		}
		// Any recognition other than Celebrity or Common is reported as a radio DJ.
		return "Radio DJ";
	}
}

//States to show notifications
public partial class HumanEntity
{
	/// <summary>
	/// Only celebrities can be marked new, and marking one new clears its open flag; SetIsOpen does
	/// the reverse, so at most one of the two is set by these calls.
	/// </summary>
	public void SetIsNew()
	{
		if (_isNew.Value) throw new InvalidOperationException("Human already new");
		if (Type.Recognition != HumanCharacteristic.Recognition.Celebrity)
			throw new InvalidOperationException("Cannot set new non-celebrity!");
		_isNew.Set(true, false);
		_isOpen.Set(false, false);
	}

	public void SetIsOpen()
	{
		if (_isOpen.Value) throw new InvalidOperationException("Human already new");
		if (Type.Recognition != HumanCharacteristic.Recognition.Celebrity)
			throw new InvalidOperationException("Cannot set open on non-celebrity!");
		_isOpen.Set(true, false);
		_isNew.Set(false, false);
	}
}

public partial class HumanEntity
{
	public void Pause()
	{
		if (OnPause != null)
			OnPause();
	}

	/// <summary>
	/// Walking backwards keeps the remaining indices valid if ContinueUse ends an item's use and
	/// item_EndedUse removes it during the loop. OnResume fires after all items are resumed.
	/// </summary>
	public void Resume()
	{
		for (int i = Items.Count - 1; i >= 0; i--)
		{
			var itemToEnforce = Items[i];

			if (itemToEnforce != null)
				itemToEnforce.ContinueUse();
		}

		if (OnResume != null)
			OnResume();
	}
}

public partial class HumanEntity
{
	public override string ToString()
	{
		// Returns the type id, the same value as Id.
		return Id;
	}
}
