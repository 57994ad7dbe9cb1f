namespace System.Collections.Generic.Extensions
{
    /// <summary>
    /// Holds implementations and hands them out as their interface.
    /// </summary>
    public class EList<TImpl, TIface> : EList<TImpl> where TImpl : class, TIface
    {
        public IReadonlyList<TIface> AsInterfaceReadonly()
        {
            return this;
        }
    }
}
