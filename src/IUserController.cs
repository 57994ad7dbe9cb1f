/*
 * The entry point to the user's systems: inventory, quests, wallet, experience, planting, humans,
 * employees, demands, dead drops, and purchase manager and provider. It can also request all
 * products, restore purchases from an array of ids and run a cheat.
 */
using CurrencySystem;
using DeadDrop;
using InventorySystem;
using PurchaseSystem;
using QuestsSystem;

public interface IUserController
{
    IInventoryController Inventory { get; }

    IQuestsController Quests { get; }

    IWallet Wallet { get; }

    IExperienceController Experience { get; }

    IPlantingController Planting { get; }

    IHumanPoolController Humans { get; }

    IEmployeesController Employees { get; }

    IDemandController Demands { get; }

    IDeadDropController DeadDrops { get; }

    IPurchaseManager Purchases { get; }

    IPurchaseProvider PurchasesProvider { get; }

    void RequestAllProducts();

    void RestorePurchases(string[] ids);

    void DoCheat();
}
