/*
 * Base for the keyed values held by the resource managers. Dispose calls OnDestroy, which
 * subclasses override to release what they own, and the generic form stores a typed Value that is
 * returned as object.
 */
using System;

namespace Core.Data
{
    public abstract class Resource : IDisposable, IResource
    {
        protected Resource()
        {
        }

        public string Key { get; set; }

        public abstract object GetValue();
        public abstract void SetValue(object value);

        public void Dispose()
        {
            OnDestroy();
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public abstract class Resource<TValue> : Resource
    {
        protected TValue Value;

        protected Resource()
        {
        }

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // Cast from object, so a non-null value of the wrong type throws InvalidCastException.
            this.Value = (TValue)value;
        }
    }
}
