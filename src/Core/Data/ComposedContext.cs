/*
 * Layers a local DynamicContext over an ordered list of child contexts so that callers see a
 * single IDynamicContext. Reads try the local store first, then each child in the order it was
 * added, and return the first non-null hit, so values written through Set shadow the same keys in
 * children. Writes touch only the local store.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Data
{
    public class ComposedContext : IDynamicContext
    {
        private readonly List<IDynamicContext> _contexts = new List<IDynamicContext>();
        private readonly DynamicContext _context = new DynamicContext();

        public ComposedContext()
        {
        }

        public void Add(IDynamicContext context)
        {
            _contexts.Add(context);
        }

        public void Remove(IDynamicContext context)
        {
            _contexts.Remove(context);
        }

        public bool Contains(string key)
        {
            // True if the local store or any child has the key; with no children, only the local
            // store counts.
            return _context.Contains(key) || !_contexts.TrueForAll(dc => !dc.Contains(key));
        }

        public object Evaluate(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            var result = _context.Evaluate(key);
            if (result != null)
            {
                return result;
            }

            foreach (var context in _contexts)
            {
                result = context.Evaluate(key);
                if (result != null)
                {
                    return result;
                }
            }

            return result;
        }

        public T Evaluate<T>(string key)
        {
            var result = _context.Evaluate<T>(key);
            // For a value-type T the null test always passes, so the Contains check decides
            // whether the local store answers.
            if (result != null && _context.Contains(key))
            {
                return result;
            }
            foreach (var context in _contexts)
            {
                // Skipping children that lack the key keeps their default(T) from ending the
                // search early when T is a value type.
                if (!context.Contains(key))
                {
                    continue;
                }
                result = context.Evaluate<T>(key);
                if (result != null)
                {
                    return result;
                }
            }
            return result;
        }

        public void Set(string key, object value)
        {
            _context.Set(key, value);
        }

        /// <summary>
        /// Searches this object, then each child in order, but not the local store; returns null
        /// when none matches.
        /// </summary>
        public T As<T>() where T : class, IDynamicContext
        {
            var self = this as T;
            if (self != null)
            {
                return self;
            }

            foreach (var context in _contexts)
            {
                var obj = context as T;
                if (obj != null)
                {
                    return obj;
                }
            }
            return null;
        }

        public IEnumerable<KeyValuePair<string, object>> Enumerate()
        {
            // Local pairs come first; a key held by several sources appears once for each source.
            var result = _context.Enumerate();

            for (var i = 0; i < _contexts.Count; i++)
            {
                result = result.Concat(_contexts[i].Enumerate());
            }

            return result;
        }
    }
}
