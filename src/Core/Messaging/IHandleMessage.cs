/*
 * Handler contract for messages of type T, given the sender as well.
 */
namespace Core.Messaging
{
    public interface IHandleMessage<T>
    {
        void Handle(object sender, T message);
    }
}
