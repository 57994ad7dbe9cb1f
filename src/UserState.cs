/*
 * Aggregates per-user saved state: inventory, quests, experience, planting, humans, employees,
 * demands, dead drops and purchases, plus a currency amount that starts at 150 on a new instance.
 */
using InventorySystem;
using InventorySystem.Models;
using QuestsSystem;
using PlantsModels;
using DeadDrop.Models;
using PurchaseSystem;

public class UserState
{
    public InventoryState Inventory;
    public UserQuestsState Quests;
    public UserExperienceState Experience;
    public UserPlantingState Planting;
    public UserHumansState Humans;
    public UserEmployeesState Employees;
    public DemandsState DemandsToE;
    public DeadDropState DeadDrops;
    public PurchasesState Purchases;

    /// <summary>
    /// Кол-во денег
    /// </summary>
    public float CurrencyValue = 150f;
}
