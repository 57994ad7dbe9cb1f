/*
 * Empty abstract class with no members; Post accepts any message type, whether or not it derives
 * from this class.
 */
namespace Core.Messaging
{
    public abstract class MessageBase
    {
    }
}
