// Stand-in for the PlayFab Unity SDK: the error handed to every call, as from a server that can't be reached.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        internal static PlayFabError Unreachable(string call)
        {
            return new PlayFabError { ErrorMessage = "PlayFab server unreachable: " + call };
        }
    }
}
