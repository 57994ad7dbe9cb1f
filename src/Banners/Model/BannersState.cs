namespace Banners.Model
{
    /// <summary>
    /// Global game state for all banners.
    /// </summary>
    public class BannersState
    {
        /// <summary>
        /// <see cref="AdsBannerState"/>
        /// </summary>
        public AdsBannerState AdsBannerState;
        
        /// <summary>
        /// <see cref="NewsBannerState"/>
        /// </summary>
        public NewsBannerState NewsBannerState;
    }
}
