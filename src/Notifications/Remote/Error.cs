/*
 * Immutable value pairing a numeric code with a text description, used to report a failed push
 * registration.
 */
namespace Notifications.Remote
{
    public struct Error
    {
        private int _code;
        private string _description;

        public Error(int code, string description)
        {
            _code = code;
            _description = description;
        }

        public int code { get { return _code; } }
        public string description { get { return _description; } }
    }
}
