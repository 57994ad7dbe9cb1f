/*
 * Info banner whose message and display timeout SetData copies from static data before each show.
 */
using System;
using Banners.Model;

namespace Banners
{
    public class InfoBannerController : BaseBannerController
    {
        public InfoBannerController()
        {
        }
        
        public String Message { get; private set; }

        public Int32 ShowTimeout { get; private set; }

        public void SetData(InfoBannerStaticData data)
        {
            Message = data.Message;
            ShowTimeout = data.ShowTimeout;
        }
    }
}
