namespace GameConstants
{
    /// <summary>
    /// Links are left empty: the game opens no address off the machine.
    /// </summary>
    public static class UI
    {
        public static class GreetingWindow
        {
            public const string WatchTutorialURL = "";
        }

        public static class InfoWindow
        {
            public const string InfoWindowPrivacyPolicyURL = "";
            public const string InfoWindowTermOfUseURL = "";
            public const string InfoWindowCustomerCareURL = "";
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

            public enum CollectionTabType
            {
                Items,
                Equipment,
                Outfits,
                Specials
            }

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
