/// <summary>
/// Boolean property tied to an owner, starting false.
/// </summary>
public class BoolProperty<TOwner> : Property<bool, TOwner>
{
    public BoolProperty(TOwner owner) : base(owner)
    {
    }
}
