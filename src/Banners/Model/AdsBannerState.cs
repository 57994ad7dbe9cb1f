/*
 * Last-shown times for ads, keyed by selected id; the constructor starts the dictionary empty.
 */
using System.Collections.Generic;

namespace Banners.Model
{
    public class AdsBannerState
    {
        public Dictionary<string, System.DateTime> LastShowedDates;

        public AdsBannerState()
        {
            LastShowedDates = new Dictionary<string, System.DateTime>();
        }
    }
}
