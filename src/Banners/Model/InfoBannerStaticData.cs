/*
 * Message and show timeout that SetData copies into InfoBannerController.
 */
using System;

namespace Banners.Model
{
    public class InfoBannerStaticData
    {
        public String Message;
        
        public Int32 ShowTimeout;
    }
}
