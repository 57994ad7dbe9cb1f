using UnityEngine;

/// <summary>
/// The floor of a building interior, registered for interaction under its id so that taps on it
/// can be switched on and off.
/// </summary>
public class FloorPresenter : MonoBehaviour, IInteractable
{
	[SerializeField]
	private string _id;

	private readonly Property<bool, IInteractable> _isInteractive;

	private FloorPresenter()
	{
		_isInteractive = new Property<bool, IInteractable>(this);
	}

	public string Id
	{
		get { return _id; }
	}

	public Property<bool, IInteractable> IsInteractive
	{
		get { return _isInteractive; }
	}

	private void OnEnable()
	{
		if (Game.Initialized.Value)
		{
			Game.Interaction.Register(this);
		}
	}

	private void OnDisable()
	{
		if (Game.Initialized.Value)
		{
			Game.Interaction.UnRegister(this);
		}
	}
}
