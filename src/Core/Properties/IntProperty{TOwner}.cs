/// <summary>
/// Integer property tied to an owner, starting at zero or at a given value.
/// </summary>
public class IntProperty<TOwner> : Property<int, TOwner>
{
    public IntProperty(TOwner owner) : base(owner)
    {
    }

    public IntProperty(TOwner owner, int value) : base(owner, value)
    {
    }
}
