/*
 * Static data type that holds a single message string.
 */
using System;

namespace Banners.Model
{
    public class GarbageBinBannerStaticData
    {
        public String Message;
    }
}
