/// <summary>
/// Holds a single staff assignment for a radio panel post, plus its post description. It keeps no
/// other state, so Init and DeInit do nothing and GetState always returns a fresh empty
/// RadioPanelState. Attaching an employee first detaches whoever is assigned, and Create sets the
/// description before Init.
/// </summary>
public class RadioPanelController : IDeInitializable, IRadioPanelController, IWorkingPlace, IController<RadioPanelState>, IStateOwner<RadioPanelState>
{
	private readonly Property<IEmployee> _assignedStaff;
	public RadioPanelController()
	{
		_assignedStaff = new Property<IEmployee>();
	}

	public string PostDescription { get; set; }

	public IReadOnlyProperty<IEmployee> AssignedStaff { get { return _assignedStaff; } }

    public void Init(RadioPanelState state)
	{
	}

	public void DeInit()
	{
	}

	public RadioPanelState GetState()
	{
		var state = new RadioPanelState();
		return state;
	}

	public void AttachStaff(IEmployee e)
	{
		if (_assignedStaff.Value != null)
		{
			DetachStaff(_assignedStaff.Value);
		}
		_assignedStaff.Set(e);
	}

	public void DetachStaff(IEmployee e)
	{
		if (_assignedStaff.Value == e)
		{
			_assignedStaff.Set(null);
		}
	}

    public static RadioPanelController Create(RadioPanelState state, string postDescription)
    {
        RadioPanelController controller = new RadioPanelController();
        controller.PostDescription = postDescription;
        controller.Init(state);
        return controller;
    }
}
