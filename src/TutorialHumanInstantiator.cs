using Core.Data;
using GameRolesBehaviourSystem;
using TutorialSystem;
using UnityEngine;

/// <summary>
/// Component that helps to instantiate a tutor-controlled customers
/// </summary>
public class TutorialHumanInstantiator : MonoBehaviour
{
	[SerializeField]
	private TutorialContextElement _contextElement;

	[SerializeField]
	private Transform _spawnPoint;

	/// <summary>
	/// Is human enabled or no
	/// </summary>
	public bool isEnabled;

	/// <summary>
	/// Instantiated human presenter
	/// </summary>
	public HumanPresenter InstantiatedHuman { get; private set; }

	/// <summary>
	/// Hands this component to its tutorial context element on Start.
	/// </summary>
	protected void Start()
	{
		_contextElement.Start(this);
	}

	/// <summary>
	/// Adds the tutorial human at the spawn point
	/// </summary>
	/// <param name="state">Initial human state</param>
	/// <param name="type">Cloth type for human</param>
	public void AddHuman(HumanState state, HumanType type)
	{
		RemoveHuman();
		var controller = Game.Controller.User.Humans.CreateHuman(state, type);
		var human = MonoSingleton<ViewController>.Instance.HumanPoolPresenter.CreateHuman(controller);
		human.Controller.Position.Set(_spawnPoint.position);
		var sellhouseGameZone = Game.Controller.City.DefaultSellhouse.Building.GetPresenter().GameZone;
		// The behaviour comes from the zone on the default sellhouse presenter. A tutorial zone
		// returns a scripted customer behaviour when the human's name matches its HumanName.
		controller.SetBehaviour(sellhouseGameZone.GetHumanBehavior(human));
		MonoSingleton<ViewController>.Instance.HumanPoolPresenter.ActivateHuman(human);
		MonoSingleton<ViewController>.Instance.SpawnController.SpawnHuman(human);
		human.Controller.SetEnabled(true);
		Debug.LogWarning("Instantiated human = " + controller.DisplayName, human);
		InstantiatedHuman = human;
		// Disabling happens after spawning and enabling, so a human added with isEnabled false is
		// still fully spawned before it is switched off.
		if (!isEnabled)
		{
			InstantiatedHuman.SetDisabled();
		}
	}

	/// <summary>
	/// Removes the human from tutor pool
	/// </summary>
	public void RemoveHuman()
	{
	}
}
