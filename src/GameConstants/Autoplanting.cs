/*
 * State keys for the autoplanting button, enabled and locked.
 */
namespace GameConstants
{
    public static class Autoplanting
    {
        public const string EnabledButtonStateKey = "Autoplanting";
        public const string DisabledButtonStateKey = "Autoplanting locked";
    }
}
