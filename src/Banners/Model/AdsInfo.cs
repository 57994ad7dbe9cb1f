/*
 * Ad texts, links, and the cooldown in hours between showings.
 */
namespace Banners.Model
{
    public class AdsInfo
    {
        public string Title;
        public string Description;
        public string Url;
        public string ImgUrl;
        public float CooldownHours;
    }
}
