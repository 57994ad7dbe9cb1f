/// <summary>
/// Something that can remove itself on request.
/// </summary>
public interface IRemovableObject
{
    void Remove();
}
