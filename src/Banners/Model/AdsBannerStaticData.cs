/*
 * Configured ad rule tuples, which AdsBannerController indexes by id.
 */
using System.Collections.Generic;

namespace Banners.Model
{
    public class AdsBannerStaticData
    {
        public List<AdsBannerRuleInfoTuple> AdsData; 
    }
}
