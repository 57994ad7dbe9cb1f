/*
 * Behaviour-tree node that sets the seed price of the static plant strain named StrainName and
 * stores the old price in Context under StrainPriceKey. It then refreshes that strain's price in
 * the seed shop of an existing collection window. When a seed card window exists and the strain
 * was found, it also reloads the card from the player's planting strain.
 */
using UnityEngine;
using Behaviour;
using PlantsModels;

[System.Serializable]
public class ChangeSeedPrice : TreeNode
{
	public string NotificationName;
	public string StrainName;
	public string StrainPriceKey;

	public int Price;
	public bool IsReadFromContext;

	protected override void OnStart()
	{
		if (IsReadFromContext)
		{
			// Reading and then writing StrainPriceKey swaps the values: the stored price replaces
			// the current one, and the current one is stored.
			Price = Context.Evaluate<int>(StrainPriceKey);
		}

		var strain = Game.Controller.StaticData.Plants.Strains.Find(x => x.StrainName == StrainName);

		SetState(NodeState.Running);
		SetStrainPrice(strain);

		var collWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.CollectionWindow) as CollectionWindowController;
		if (collWindow != null) {
			var  collWindowPresenter = collWindow.GetPresenter();
			var seedWindowPresenter = collWindowPresenter.GetSeedShopWindowsPresenters();
			seedWindowPresenter.UpdateItemPrice(StrainName);
		}


		var seedCardWindow = MonoSingleton<WindowsPool>.Instance.GetWindowControllerByType(WindowType.SeedCardWindow) as SeedCardWindowController;
		if (seedCardWindow != null && strain != null) {
			var plantStrain = Game.Controller.User.Planting.GetStrain(strain.StrainName);
			seedCardWindow.UpdateSeedInfoData(plantStrain, true);
		}
	}
	
	private void SetStrainPrice(PlantStrainType strain)
	{
		if (strain != null)
		{
			var prevSeedPrice = strain.SeedPrice;

			Context.Set(StrainPriceKey, prevSeedPrice);
			strain.SeedPrice = Price;
			SetState(NodeState.Succeed);

			return;
		}

		Debug.LogError("Strain " + StrainName + " could not be found!");
		SetState(NodeState.Failed);
	}

	public override NodeState Tick(float deltaTime)
	{
		return State;
	}
}
