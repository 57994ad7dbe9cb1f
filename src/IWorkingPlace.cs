/// <summary>
/// A place that employees are attached to and detached from.
/// </summary>
public interface IWorkingPlace
{
    void AttachStaff(IEmployee e);

    void DetachStaff(IEmployee e);
}
