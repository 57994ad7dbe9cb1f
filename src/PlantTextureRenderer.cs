/*
 * Camera render helper that poses a PlantAnimationComponent for a strain and growth state, so
 * PlantStrainSpriteFactory can render it into a sprite.
 */
using UnityEngine;


using GameConstants;

public class PlantTextureRenderer : CameraRendererHelper
{
	[SerializeField]
	private PlantAnimationComponent _target;

	[SerializeField]
	private Plant.GrowthStates _targetState;

	public void SetStrain(PlantsModels.PlantStrain strain)
	{
		if (!_target)
		{
			return;
		}

		_target.SetStrain(strain);

		_target.Setup((int) _targetState);
	}

	public void SetStrain(PlantsModels.PlantStrain strain, Plant.GrowthStates state)
	{
		// The state is stored before delegating, so later one-argument calls keep using it; with
		// no target assigned, nothing is applied.
		_targetState = state;
		SetStrain(strain);
	}
}
