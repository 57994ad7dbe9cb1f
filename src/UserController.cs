/*
 * Aggregates the user's sub-controllers and registers each of them with DependencyResolver in the
 * constructor, so resolving those interfaces yields this instance's members. Init hands each
 * sub-controller its slice of the saved state and static data, then creates the hard-currency
 * purchase adapter, requests store products and grants any pending purchases it restores. GetState
 * builds a fresh UserState from every sub-controller for saving. Purchases and PurchasesProvider
 * are null until Init has run.
 */
using System.Collections.Generic;
using System.Linq;
using DependecyInjection;
using DeadDrop;
using Celebrities;
using InventorySystem;
using PurchaseSystem;
using QuestsSystem;
using CurrencySystem;
using PlantsModels;

/// <summary>
/// User data and controlling strategy
/// </summary>
public class UserController : IDeInitializable, IPausable, IUserController, IController<UserState, GameStaticData>, IStateOwner<UserState>
{
	private readonly InventoryController _inventory = new InventoryController();
	private readonly QuestManager _quests = new QuestManager();
	private readonly Wallet _wallet = new Wallet();
	private readonly UserExperienceController _experience = new UserExperienceController();
	private readonly PlantingController _planting = new PlantingController();
	private readonly HumanPoolController _humans = new HumanPoolController();
	private readonly EmployeesController _employees = new EmployeesController();
	private readonly DemandController _demands = new DemandController();
	private readonly DeadDropController _deadDrops = new DeadDropController();

	private PurchaseAdapter _hardPurchases;

	private GameStaticData _staticData;

	#region Constructors

	public UserController()
	{
		// Register overwrites, so a later UserController replaces these registrations; each lambda
		// reads the member at resolve time.
		DependencyResolver<IWallet>.Register(() => Wallet);
		DependencyResolver<IInventoryController>.Register(() => Inventory);
		DependencyResolver<IQuestsController>.Register(() => Quests);
		DependencyResolver<IExperienceController>.Register(() => Experience);
		DependencyResolver<IPlantingController>.Register(() => Planting);
		// The same human pool object is exposed under two interfaces.
		DependencyResolver<IHumanPoolController>.Register(() => _humans);
		DependencyResolver<IDemandUsersController>.Register(() => _humans);
		DependencyResolver<IEmployeesController>.Register(() => Employees);
		DependencyResolver<IDemandController>.Register(() => Demands);
		DependencyResolver<IDeadDropController>.Register(() => DeadDrops);
		// Each Resolve call builds a new validator around this controller.
		DependencyResolver<IQuestPrototypeValidator>.Register(() => new QuestPrototypesValidator(this));
	}

	#endregion

	void IUserController.DoCheat() { }

	public bool IsFirstLaunch { get; private set; }

	public IInventoryController Inventory
	{
		get { return _inventory; }
	}

	public IQuestsController Quests
	{
		get { return _quests; }
	}

	public IWallet Wallet
	{
		get { return _wallet; }
	}

	public IExperienceController Experience
	{
		get { return _experience; }
	}

	public IPlantingController Planting
	{
		get { return _planting; }
	}

	public IHumanPoolController Humans
	{
		get { return _humans; }
	}

	public IEmployeesController Employees
	{
		get { return _employees; }
	}

	public IDemandController Demands
	{
		get { return _demands; }
	}

	public IDeadDropController DeadDrops
	{
		get { return _deadDrops; }
	}

	public IPurchaseManager Purchases
	{
		get { return _hardPurchases; }
	}

	public IPurchaseProvider PurchasesProvider
	{
		get { return _hardPurchases; }
	}

	/// <summary>
	/// Init controller with given state
	/// </summary>
	/// <param name="state"></param>
	public void Init(UserState state, GameStaticData staticData)
	{
		// Static data must be kept before RequestAllProducts, which reads it at the end of Init.
		_staticData = staticData;
		_inventory.Init(state.Inventory, staticData.Inventory);
		_experience.Init(state.Experience, staticData.Experience);
		_planting.Init(state.Planting, staticData.Plants);
		// The quests' validator reads the user's strains and their locks, set up just above.
		_quests.Init(state.Quests, staticData.Quests);
		_wallet.Init(state.CurrencyValue);
		_demands.Init(state.DemandsToE, staticData.Demands);
		_humans.Init(state.Humans, staticData.Humans, staticData.PeopleStaticData, staticData.Celebrities);
		_deadDrops.Init(state.DeadDrops, staticData.DeadDropData);
		_employees.Init(state.Employees, staticData.Employees);
		// The adapter is created last, after all sub-controllers, and is then used to request
		// products and restore purchases.
		_hardPurchases = PurchaseAdapter.CreateHardCurrencyAdapter(state.Purchases);

		RequestAllProducts();
		// A restored product id carries no category, so each id is matched against both celebrity
		// and dead-drop products.
		RestoreNonFinishedPurchases(_hardPurchases.TryRestorePendingConsumablePurchases());
	}

	#region IDeInitializable

	/// <summary>
	/// Cleanup before destruction
	/// </summary>
	public void DeInit()
	{
		_quests.DeInit();
		_inventory.DeInit();
		_experience.DeInit();
		_planting.DeInit();
		_demands.DeInit();
		_deadDrops.DeInit();
		_humans.DeInit();
		_employees.DeInit();
	}

	#endregion

	#region IStateOwner

	/// <summary>
	/// Returns a sttae to save
	/// </summary>
	/// <returns></returns>
	public UserState GetState()
	{
		return new UserState
		{
			Inventory = _inventory.GetState(),
			Quests = _quests.GetState(),
			Experience = _experience.GetState(),
			CurrencyValue = _wallet.Currency.Value,
			Planting = _planting.GetState(),
			Humans = _humans.GetState(),
			Employees = _employees.GetState(),
			DemandsToE = _demands.GetState(),
			DeadDrops = _deadDrops.GetState(),
			Purchases = _hardPurchases.GetState()
		};
	}

	public void RequestAllProducts()
	{
		// The request covers every dead-drop pack but only celebrities whose PurchaseEnabled is
		// set.
		IEnumerable<ProductInfo> productIds = _staticData.DeadDropData.Packs.Select(ddp => ddp.Product)
			.Concat(
				_staticData.Celebrities.Celebrities.Where(cd => cd.PurchaseEnabled).Select(cd => cd.Product));

		PurchasesProvider.RequestProducts(productIds);
	}

	/// <summary>
	/// Ids here are matched only against celebrity products.
	/// </summary>
	public void RestorePurchases(string[] Ids)
	{
		for (int i = 0; i < Ids.Length; i++)
		{
			SetCelebrityPurchasedById(Ids[i]);
		}
	}

	private void RestoreNonFinishedPurchases(IList<string> restoredProductIDs)
	{
		for (int i = 0; i < restoredProductIDs.Count; i++)
		{
			string productId = restoredProductIDs[i];
			SetCelebrityPurchasedById(productId);
			SetDeadDropPurchasedById(productId);
		}
	}

	private void SetDeadDropPurchasedById(string deadDropId)
	{
		// Static data is read through Game.Controller, so Game.Controller must already be assigned
		// when this runs.
		GameStaticData staticData = Game.Controller.StaticData;
		for (int i = 0; i < staticData.DeadDropData.Packs.Count; i++)
		{
			var deadDropPack = staticData.DeadDropData.Packs[i];
			if (deadDropPack.Product.CurrentAlias.Id == deadDropId)
			{
				// Every pack whose product id matches adds its ItemsCount suitcases, so two packs
				// sharing an id would both add.
				Game.Controller.User.DeadDrops.AddSuitCases(deadDropPack.ItemsCount, false);
			}
		}
	}

	private void SetCelebrityPurchasedById(string celebrityId)
	{
		var staticData = Game.Controller.StaticData;

		for (int i = 0; i < staticData.Celebrities.Celebrities.Count; i++)
		{
			var celebrityData = staticData.Celebrities.Celebrities[i];
			if (celebrityData.Product.CurrentAlias.Id == celebrityId)
			{
				var human = _humans.GetHuman(celebrityData.Id);

				// Humans already purchased are skipped so SetPurchased is not applied twice.
				if (human.Purchased.Value == false)
				{
					human.SetPurchased();
				}
			}
		}
	}

	#endregion

	#region Pausable

	/// <summary>
	/// Only the human pool reacts to pause and resume.
	/// </summary>
	public void Pause()
	{
		_humans.Pause();
	}

	public void Resume()
	{
		_humans.Resume();
	}

	#endregion

	/// <summary>
	/// Game calls this before a reset so the ids survive the wipe.
	/// </summary>
	public IList<string> FetchPurchasedCelebrityIds()
	{
		return _humans.FetchPurchasedCelebrityIds();
	}
}
