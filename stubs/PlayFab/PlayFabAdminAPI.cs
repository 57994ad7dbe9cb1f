// Stand-in for the PlayFab Unity SDK: admin calls fail as from a server that can't be reached.
using System;
using PlayFab.AdminModels;

namespace PlayFab
{
    /// <summary>
    /// Each call runs errorCallback before it returns, whereas the SDK calls back later, after its
    /// web request.
    /// </summary>
    public static class PlayFabAdminAPI
    {
        public static void GetContentUploadUrl(GetContentUploadUrlRequest request, Action<GetContentUploadUrlResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(GetContentUploadUrl)));
        }

        public static void GetContentList(GetContentListRequest request, Action<GetContentListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(GetContentList)));
        }

        public static void DeleteContent(DeleteContentRequest request, Action<DeleteContentResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(PlayFabError.Unreachable(nameof(DeleteContent)));
        }
    }
}
