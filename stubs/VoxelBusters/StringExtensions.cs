// Stand-in for VoxelBusters.Utility (Cross Platform Native Plugins): the string helper the card window calls.
namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string value)
        {
            return value ?? "null";
        }
    }
}
