/*
 * An observable collection of implementations that can be viewed read-only either as itself or,
 * through interface covariance, as the interface type. Both views are this same instance, so they
 * see every later change and event.
 */
using System.Collections.Generic;

namespace System.Collections.ObjectModel.Extensions
{
    /// <summary>
    /// Holds implementations and hands them out as their interface.
    /// </summary>
    public class EObservableCollection<TImpl, TIface> : ObservableCollection<TImpl> where TImpl : class, TIface
    {
        public EObservableCollection()
        {
        }

        public EObservableCollection(IEnumerable<TImpl> items) : base(items)
        {
        }

        public IObservableReadonlyCollection<TImpl> AsReadonly()
        {
            return this;
        }

        public IObservableReadonlyCollection<TIface> AsInterfaceReadonly()
        {
            return this;
        }
    }
}
