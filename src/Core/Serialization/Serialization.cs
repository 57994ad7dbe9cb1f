/*
 * Exposes one shared Serializer instance through a read-only static property.
 */
namespace Core.Serialization
{
    public static class Serialization
    {
        private static readonly ISerializer _serializer = new Serializer();

        public static ISerializer Serializer
        {
            get { return _serializer; }
        }
    }
}
