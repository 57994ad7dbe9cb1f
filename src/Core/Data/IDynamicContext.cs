/*
 * Contract for a keyed value store: test a key, read raw or typed, write, enumerate the pairs, and
 * cast to a context type.
 */
using System.Collections.Generic;

namespace Core.Data
{
    public interface IDynamicContext
    {
        bool Contains(string key);

        object Evaluate(string key);

        T Evaluate<T>(string key);

        void Set(string key, object value);

        IEnumerable<KeyValuePair<string, object>> Enumerate();

        T As<T>() where T : class, IDynamicContext;
    }
}
