/*
 * Groups UI constants by window: fixed link strings for the greeting and info windows, and the tab
 * enums of the collection window.
 */
namespace GameConstants
{
    /// <summary>
    /// Links are placeholder addresses (example.com), as the banners' data has.
    /// </summary>
    public static class UI
    {
        public static class GreetingWindow
        {
            public const string WatchTutorialURL = "https://example.com/tutorial";
        }

        public static class InfoWindow
        {
            public const string InfoWindowPrivacyPolicyURL = "https://example.com/privacy";
            public const string InfoWindowTermOfUseURL = "https://example.com/terms";
            public const string InfoWindowCustomerCareURL = "https://example.com/support";
        }

        public static class CollectionWindow
        {
            public enum TabType
            {
                Collection,
                Shop,
                DeadDrop,
                Merchandises
            }

            /// <summary>
            /// Items, Equipment and Outfits appear in both sub-tab enums but with different int
            /// values: Items is 0 here and 1 in ShopTabType, so a value can't be cast from one enum
            /// to the other.
            /// </summary>
            public enum CollectionTabType
            {
                Items,
                Equipment,
                Outfits,
                Specials
            }

            /// <summary>
            /// Shop sub-tabs add Seeds, Celebrities and DeadDrop but have no Specials.
            /// </summary>
            public enum ShopTabType
            {
                Seeds,
                Items,
                Equipment,
                Outfits,
                Celebrities,
                DeadDrop
            }
        }
    }
}
