/*
 * A radio player bound to one fixed stream URL, which the base constructor hands to the shared
 * streamer.
 */
using BassAudio;


namespace Radio
{
    public class CannabisRadioPlayer : RadioPlayer
    {
        private static readonly string kCannabisRadioURL = "https://api.spreaker.com/listen/episode/7260796/shoutcast?force_http=true&amp;preroll=false&amp;Referrer=www.spreaker.com&amp;X-Spreaker-Auth=SPREAKER_AUTH_TOKEN";

        public CannabisRadioPlayer()
            : base(kCannabisRadioURL)
        { }
    }
}
