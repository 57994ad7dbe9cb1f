/*
 * User permissions: sending push notifications and uploading content.
 */
namespace DataManagement
{
    public enum PlayFabUserPermissions
    {
        SendPushNotifications,
        UploadContent
    }
}
