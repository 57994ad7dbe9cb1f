/// <summary>
/// Float property whose Reset sets zero, notifying only if the value changed.
/// </summary>
public class FloatProperty : Property<float>
{
    public void Reset()
    {
        Set(0f);
    }
}
