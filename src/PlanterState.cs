/*
 * State of one planter and its current plant; CreateEmpty leaves CurrentPlant null.
 */
using PlantsModels;

public class PlanterState
{
	public string Id = string.Empty;
	public PlantState CurrentPlant;
	public bool Autoplanting;
	public string LastPlantStrainName;

	public static PlanterState CreateEmpty()
	{
		var result = new PlanterState();
		return result;
	}
}
