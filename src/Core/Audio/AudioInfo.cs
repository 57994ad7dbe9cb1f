/*
 * A named audio clip and whether it should play in a loop.
 */
using UnityEngine;

namespace Core.Audio
{
    public class AudioInfo
    {
        public string Name { get; set; }

        public AudioClip Clip { get; set; }

        public bool IsLoop { get; set; }
    }
}
