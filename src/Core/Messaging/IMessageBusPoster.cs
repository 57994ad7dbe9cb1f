/*
 * Posting side of a bus: sends a typed message along with its sender.
 */
namespace Core.Messaging
{
    public interface IMessageBusPoster
    {
        void Post<T>(object sender, T message);
    }
}
