/*
 * Static configuration for each banner type, which BannersController.Init reads.
 */
namespace Banners.Model
{
    public class BannersStaticData
    {
        public AdsBannerStaticData AdsBannerData;
        public InfoBannerStaticData HiringBannerData;
        public InfoBannerStaticData GarbageBinBannerData;
        public NewsBannerStaticData NewsBannerData;
    }
}
