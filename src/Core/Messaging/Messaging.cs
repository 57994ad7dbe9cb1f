/*
 * Holds a single shared MessageBus in a static readonly field.
 */
namespace Core.Messaging
{
    public static class Messaging
    {
        public static readonly MessageBus GlobalMessageBus = new MessageBus();
    }
}
