/*
 * Ids of selectable objects that trigger the paired ad.
 */
using System.Collections.Generic;

namespace Banners.Model
{
    public class AdsRule
    {
        public List<string> Ids;
    }
}
