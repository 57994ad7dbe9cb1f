/*
 * Shows a use panel pinned to one plant slot and raises OnPlantUseEvent with that slot's strain
 * when its button is clicked. AttachToPlantsBtnPresenter must run before a click, since the click
 * reads the linked slot.
 */
using Core.Messaging;
using UnityEngine;
using PlantsModels;

public class PSPUsePanelPresenter : BaseUseRemovePanelPresenter
{

	public event System.Action<PlantStrain> OnPlantUseEvent;

    private PlantsBtnPresenter _linkedSlot;

    public bool IsVisible { get { return _linkedSlot != null; } }

    public override void Hide()
    {
        base.Hide();

        // Clearing the slot makes IsVisible false.
        _linkedSlot = null;
    }

    public void AttachToPlantsBtnPresenter(PlantsBtnPresenter plantsBtnPresenter)
    {
        _linkedSlot = plantsBtnPresenter;
        AttachToRectTransform(plantsBtnPresenter.transform.parent.GetComponent<RectTransform>(), true);
        Show();
    }

	protected override void OnButtonClicked(ViewPresenter button)
	{
		if (OnPlantUseEvent != null)
		{
            OnPlantUseEvent(_linkedSlot.PlantStrain);
		}
	}
}
