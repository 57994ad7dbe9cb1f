/*
 * Pairs an ad rule, the ids that trigger it, with its display info.
 */
namespace Banners.Model
{
    public class AdsBannerRuleInfoTuple
    {
        public AdsRule Rule;
        public AdsInfo Info;
    }
}
