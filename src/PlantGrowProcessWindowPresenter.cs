/*
 * Displays a planter's growth: a progress bar, a remaining-time label, a grow-speed buff badge and
 * an autoplanting toggle. SetPlanterController subscribes to the controller's HasPlant changes.
 * Each of those changes, and every Show, runs UpdateData, which rebinds to the current plant and
 * recomputes the button state. SetPlant detaches from the previous plant before binding the new
 * one. Hide detaches and forgets the plant, and reaching full growth hides the window itself.
 * SetPlanterController must run before Show, because UpdateData dereferences the controller.
 */
using PlantsModels;
using System;
using UnityEngine;

public class PlantGrowProcessWindowPresenter : UIDataViewPresenter
{
	[SerializeField]
	protected UIProgressBarPresenter _progressBarPresenter;

	[SerializeField]
	protected UILabelPresenter _labelPresenter;

	[SerializeField]
	protected BuffPercentPresenter _buffPercentPresenter;

	[SerializeField]
	private AutoplantingButton _autoplantingButton;

	[SerializeField]
	private Canvas _canvas;

	private IPlant _plant;

	private TimeSpan _prevTime;

	private bool _isHumanAssigned;

	private PlanterController _plantController;

	private void SetPlant(IPlant plant)
	{
		// Detach from the old plant first, or its buff, time and progress changes would keep
		// driving this window.
		Unsubcribe();
		_plant = plant;
		if (_plant != null)
		{
			_autoplantingButton.CurrentStrain = _plant.Strain;
			// Fill the label now, since the time handler only redraws when the whole-second value
			// differs from _prevTime.
			_labelPresenter.SetText(Formating.TimeToString(_plant.GrowController.RemainingTime.Value, true), false);
			Subscribe();
		}
	}

	public void SetPlanterController(IPlanterController controller)
	{
		if (_plantController != null)
		{
			_plantController.HasPlant.ValueChanged -= HasPlantValueChanged;
		}
		// Only a PlanterController is usable here; any other IPlanterController implementation
		// makes this cast yield null.
		_plantController = (controller as PlanterController);
		_plantController.HasPlant.ValueChanged += HasPlantValueChanged;
		UpdateData();
	}

	public override void Show()
	{
		_autoplantingButton.RemoveObserver();
		_autoplantingButton.AddObserver(AddAutoplantingButtonHandler);
		UpdateData();
		base.Show();
	}

	private void HasPlantValueChanged(bool value)
	{
		UpdateData();
	}

	void UpdateData()
	{
		// With no current plant the previously bound plant is left in place, not cleared.
		if (_plantController.CurrentPlant != null)
		{
			SetPlant(_plantController.CurrentPlant);
		}
		SetPosition(_plantController.GlobalPosition.Value);
		IEmployee value = _plantController.AssignedStaff.Value;
		// Autoplanting is offered only when the assigned employee's post is Staff.
		SetIsHumanAssigned(value != null && value.Human.Post.Value == HumanCharacteristic.Post.Staff);
		SetAutoplanting((bool)_plantController.Autoplanting);
	}

	private void SetIsHumanAssigned(bool isHumanAssigned)
	{
		_isHumanAssigned = isHumanAssigned;
	}

	private void SetAutoplanting(bool autoplanting)
	{
		if (_autoplantingButton == null)
		{
			return;
		}
		if (_isHumanAssigned)
		{
			// With staff assigned, autoplanting off gives Enabled and on gives Turned; without
			// staff the button is Disabled regardless.
			AutoplantingState state = (!autoplanting) ? AutoplantingState.Enabled : AutoplantingState.Turned;
			_autoplantingButton.SetState(state);
		}
		else
		{
			_autoplantingButton.SetState(AutoplantingState.Disabled);
		}
	}

	private void SetPosition(Vector3 worldPosition)
	{
		Update();
	}

	private void OnBuffsUpdated()
	{
		float growSpeedBuff = _plant.Buffs[GameConstants.BuffTypes.Item_GrowSpeedBuff];
		if (growSpeedBuff > 0f)
		{
			_buffPercentPresenter.Show();
			_buffPercentPresenter.SetBuffValue(growSpeedBuff);
		}
		else
		{
			_buffPercentPresenter.Hide();
		}
	}

	private void OnRemainingTimeUpdated(TimeSpan remainingTime)
	{
		// Whole seconds are compared: 10.9s and 10.2s both truncate to 10, so no redraw; 9.99s
		// truncates to 9 and redraws once.
		if ((long)remainingTime.TotalSeconds != (long)_prevTime.TotalSeconds)
		{
			_prevTime = remainingTime;
			_labelPresenter.SetText(Formating.TimeToString(_plant.GrowController.RemainingTime.Value, true), false);
		}
	}

	private void OnPlantGrowProcessUpdated(float plantGrowProcess)
	{
		_progressBarPresenter.SetProgress(plantGrowProcess);
		// A progress of 1 means growth is complete, and Hide also detaches the handlers.
		if (plantGrowProcess >= 1f)
		{
			Hide();
		}
	}

	public override void Hide()
	{
		Unsubcribe();
		base.Hide();
		// Cleared after Unsubcribe, which needs the reference to detach.
		_plant = null;
	}

	private void Update()
	{
	}

	private void Subscribe()
	{
		if (_plant != null)
		{
			_plant.Buffs.Changed += OnBuffsUpdated;
			// Run once immediately so the badge reflects buffs already present.
			OnBuffsUpdated();
			_plant.GrowController.RemainingTime.Bind(OnRemainingTimeUpdated);
			_plant.GrowController.GrowProgress.Bind(OnPlantGrowProcessUpdated);
		}
	}

	private void Unsubcribe()
	{
		if (_plant != null)
		{
			_plant.Buffs.Changed -= OnBuffsUpdated;
			_plant.GrowController.RemainingTime.Detach(OnRemainingTimeUpdated);
			_plant.GrowController.GrowProgress.Detach(OnPlantGrowProcessUpdated);
		}
	}

	public void AddAutoplantingButtonHandler(bool value)
	{
		_plantController.Autoplanting.Set(value, true);
	}
}
