/*
 * Routes each posted message to the handlers registered under its type argument, keeping one list
 * per message type. Subscribe adds a handler either for one given type or for every IHandleMessage
 * type it implements, found by reflection; Unsubscribe mirrors both forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Messaging
{
    /// <summary>
    /// Delivers a message to every handler subscribed to its type. A handler unsubscribed during a
    /// Post gets no further message; one subscribed during a Post waits for the next.
    /// </summary>
    public class MessageBus : IMessageBusPoster
    {
        /// <summary>
        /// Lists hold plain objects so that handlers for different message types share one
        /// dictionary; Post casts each back to IHandleMessage&lt;T&gt;.
        /// </summary>
        private readonly Dictionary<Type, List<object>> _handlers = new Dictionary<Type, List<object>>();

        public void Post<T>(object sender, T message)
        {
            List<object> handlers;
            // Lookup uses the static type argument, so a derived message posted as its base type
            // reaches only base-type handlers.
            if (!_handlers.TryGetValue(typeof(T), out handlers))
            {
                return;
            }
            // Iterating a copy lets handlers subscribe or unsubscribe during delivery without
            // breaking the loop; the Contains check skips those already removed.
            foreach (var handler in handlers.ToArray())
            {
                if (handlers.Contains(handler))
                {
                    ((IHandleMessage<T>)handler).Handle(sender, message);
                }
            }
        }

        public void Subscribe<T>(IHandleMessage<T> handler)
        {
            Add(typeof(T), handler);
        }

        public void Subscribe(object handler)
        {
            // A handler implementing several IHandleMessage types is added under each; one
            // implementing none is added nowhere.
            foreach (var type in GetMessageTypes(handler))
            {
                Add(type, handler);
            }
        }

        public void Unsubscribe<T>(IHandleMessage<T> handler)
        {
            Remove(typeof(T), handler);
        }

        public void Unsubscribe(object handler)
        {
            foreach (var type in GetMessageTypes(handler))
            {
                Remove(type, handler);
            }
        }

        private void Add(Type messageType, object handler)
        {
            List<object> handlers;
            if (!_handlers.TryGetValue(messageType, out handlers))
            {
                handlers = new List<object>();
                _handlers.Add(messageType, handlers);
            }
            // Subscribing the same handler twice keeps one entry, so it is called once per post.
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        private void Remove(Type messageType, object handler)
        {
            List<object> handlers;
            if (_handlers.TryGetValue(messageType, out handlers))
            {
                // An emptied list stays in the dictionary.
                handlers.Remove(handler);
            }
        }

        private static IEnumerable<Type> GetMessageTypes(object handler)
        {
            return handler.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandleMessage<>))
                .Select(i => i.GetGenericArguments()[0]);
        }
    }
}
