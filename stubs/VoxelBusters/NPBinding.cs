// Stand-in for VoxelBusters Cross Platform Native Plugins: the access point to billing and notifications.
namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static Billing Billing { get; } = new Billing();

        public static NotificationService NotificationService { get; } = new NotificationService();
    }
}
