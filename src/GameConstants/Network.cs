/*
 * Network limits: a request times out after 10 seconds.
 */
namespace GameConstants
{
    public static class Network
    {
        /// <summary>
        /// Seconds.
        /// </summary>
        public const float RequestTimeout = 10f;
    }
}
