/// <summary>
/// A radio panel is a working place and adds no members of its own.
/// </summary>
public interface IRadioPanelController : IWorkingPlace
{
}
