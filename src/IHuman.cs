/*
 * Everything a city human exposes: its identity and HumanType, its demand and current behaviour,
 * and observable properties for its post, life points, purchased, found, new and open flags, hire
 * price, stats, suit, hand item and applied items. Setters cover the post (with an optional force
 * flag), enabled state, position, life points, state, behaviour, user-defined name and items.
 * OnPause and OnResume are raised as events.
 */
using System;
using System.Collections.ObjectModel.Extensions;
using InventorySystem.Models;

/// <summary>
/// A person of the city: citizen, customer, staff, crew, celebrity or any other role.
/// </summary>
public interface IHuman : ISelectable<IHuman>, IPositionable, PurchaseSystem.IPricePurchasable
{
	event Action OnPause;
	event Action OnResume;

	string Id { get; }
	string DisplayName { get; }
	string GameRoleDescription { get; }
	/// <summary>
	/// Type carries the base stats, while Strength to Charisma below are separate observable
	/// properties.
	/// </summary>
	HumanType Type { get; }
	IDemand Demand { get; }
	IHumanBehaviour Behaviour { get; }

	/// <summary>
	/// These properties pass IHuman as their second type argument; the ones from HirePrice down do
	/// not.
	/// </summary>
	IReadOnlyProperty<bool, IHuman> Enabled { get; }
	IReadOnlyProperty<HumanCharacteristic.Post, IHuman> Post { get; }
	IReadOnlyProperty<int, IHuman> LifePoint { get; }
	IReadOnlyProperty<bool, IHuman> Purchased { get; }
	IReadOnlyProperty<bool, IHuman> Found { get; }
	IReadOnlyProperty<bool, IHuman> IsNew { get; }
	IReadOnlyProperty<bool, IHuman> IsOpen { get; }
	/// <summary>
	/// WaitDestroy is a writable BoolProperty, unlike the read-only flags around it.
	/// </summary>
	BoolProperty WaitDestroy { get; }
	bool CanBePurchased { get; }

	IReadOnlyProperty<int> HirePrice { get; }
	IReadOnlyProperty<int> Strength { get; }
	IReadOnlyProperty<int> Speed { get; }
	IReadOnlyProperty<int> Intelligence { get; }
	IReadOnlyProperty<int> Charisma { get; }
	IReadOnlyProperty<string> Suit { get; }
	IReadOnlyProperty<string> HandItem { get; }
	IObservableReadonlyCollection<AppliedItem> Items { get; }

	void SetPost(HumanCharacteristic.Post post, bool isForced = false);
	void SetEnabled(bool enabled);
	void SetPosition(UnityEngine.Vector3 pos);
	void SetLifePoint(int points);
	void UpdateLifePoint(int deltaPoints);
	void SetPurchased();
	void SetIsOpen();
	void SetSuit(string suit);
	void SetState(GameConstants.Human.States state);
	void SetBehaviour(IHumanBehaviour behaviour);
	void SetUserDefinedName(string name);
	void UpdateDemand();
	void AddItem(AppliedItem item);
	void RemoveItem(AppliedItem item);
}
