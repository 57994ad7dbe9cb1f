// Stand-in for the PlayFab Unity SDK: the client settings the game sets.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
        public static float RequestTimeout;
    }
}
