/*
 * Lets a Unity-serialized field refer to a value that is either stored inline or looked up by name
 * in an IDynamicContext. ContextVar holds the lookup name, the mode and the context, and
 * ContextVar<TValue> resolves Value according to the mode. SetOverriddenData switches a variable
 * to its own inline instance. The extension methods add indirect keys prefixed with $ and the
 * reading of serialized strings into a type.
 */
using System;
using Core.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Core.Data
{
    public static class IDynamicContextExtensions
    {
        public static string EvaluateKey(this IDynamicContext context,
            string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            // A leading $ makes the key indirect: "$target" reads the string stored under "target"
            // and uses it as the key, which is null if that entry is missing.
            if (key.StartsWith("$"))
            {
                key = context.Evaluate<string>(key.Substring(1));
            }

            return key;
        }

        public static T EvaluateData<T>(this IDynamicContext context,
            string key)
        {
            // The stored value must be a serialized string; a missing entry gives default(T)
            // without calling the serializer.
            var json = context.Evaluate<string>(key);
            if (json == null)
            {
                return default(T);
            }
            var data = Core.Serialization.Serialization.Serializer.DeSerializeFromString<T>(json);
            return data;
        }
    }


    [Serializable]
    public abstract class ContextVar
    {
        [SerializeField] private string _valueName;
        [SerializeField] private VariableTypes _type;
        [SerializeField] private IDynamicContext _context;

        #region Old

        public abstract object Value { get; }
        public abstract Type ValueType { get; }

        public abstract void SetOverriddenData(object data);

        #endregion

        protected ContextVar()
        {
        }

        public IDynamicContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public string ValueName
        {
            get { return _valueName; }
            set { _valueName = value; }
        }

        public virtual VariableTypes VariableType
        {
            get { return _type; }
            set { _type = value; }
        }

        public virtual bool IsNull
        {
            // A Dynamic variable counts as null only when it has no name, and it is not resolved;
            // other modes resolve Value.
            get { return VariableType == VariableTypes.Dynamic ? string.IsNullOrEmpty(ValueName) : null == Value; }
        }

        /// <summary>
        ///     unity 5.4支持泛型的反射，这种方法也不需要了，暂时保留
        /// </summary>
        public abstract object Evaluate();
    }

    [Serializable]
    public abstract class ContextVar<TValue> : ContextVar
    {
        [SerializeField] private TValue _dataInst;
        [SerializeField] private object _dataRef;

        protected ContextVar()
        {
        }

        public override object Value
        {
            get { return GetValue(Context); }
        }

        public override Type ValueType
        {
            get { return typeof (TValue); }
        }

        public override object Evaluate()
        {
            return Evaluate(Context);
        }

        /// <summary>
        /// Resolves against the given context instead of the stored Context.
        /// </summary>
        public object Evaluate(IDynamicContext context)
        {
            var result = GetValue(context);
            return result;
        }

        private object GetValue(IDynamicContext cntxt)
        {
            object result = null;

            if (VariableType == VariableTypes.Override)
            {
                // The inline instance is created on first read, so a reference-type TValue needs a
                // public parameterless constructor.
                if (_dataInst == null)
                {
                    _dataInst = Activator.CreateInstance<TValue>();
                }
                result = _dataInst;
            }
            else if (VariableType == VariableTypes.Dynamic)
            {
                if (cntxt != null)
                {
                    // Dynamic mode returns the context entry as stored, without casting it to
                    // TValue.
                    result = cntxt.Evaluate(ValueName);
                }
            }
            else
            {
                if (cntxt != null)
                {
                    var entry = cntxt.Evaluate(ValueName);
                    // The cast throws InvalidCastException if the entry is not a TValue; the
                    // result is cached in _dataRef, which is returned as-is when no context is
                    // available.
                    _dataRef = entry == null ? null : (object) (TValue) entry;
                }
                result = _dataRef;
            }
            return result;
        }

        public override void SetOverriddenData(object value)
        {
            _dataInst = (TValue) value;
            // Switching the mode makes later reads return this instance instead of the context
            // entry.
            VariableType = VariableTypes.Override;
        }

        public override string ToString()
        {
            var val = GetValue(Context);
            if (val != null)
            {
                return val.ToString();
            }

            return "NULL";
        }
    }
}
