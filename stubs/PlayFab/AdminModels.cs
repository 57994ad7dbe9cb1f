// Stand-in for the PlayFab Unity SDK: the admin request and result models the game uses.
using System.Collections.Generic;

namespace PlayFab.AdminModels
{
    public class GetContentUploadUrlRequest
    {
        public string Key;
        public string ContentType;
    }

    public class GetContentUploadUrlResult
    {
        public string URL;
    }

    public class GetContentListRequest
    {
        public string Prefix;
    }

    public class GetContentListResult
    {
        public List<ContentInfo> Contents;
    }

    public class ContentInfo
    {
        public string Key;
    }

    public class DeleteContentRequest
    {
        public string Key;
    }

    public class DeleteContentResult
    {
    }

    public class UserAccountInfo
    {
    }
}
