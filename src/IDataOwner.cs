/// <summary>
/// A marker with no members, plus a typed form that returns data of type T.
/// </summary>
public interface IDataOwner
{
}

public interface IDataOwner<T>
{
    T GetData();
}
