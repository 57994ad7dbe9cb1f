/// <summary>
/// A slot: the container holder it belongs to and its position in it.
/// </summary>
public interface IContainerPlace
{
    IContainerHolder ContainerHolder { get; }

    int Position { get; }
}
