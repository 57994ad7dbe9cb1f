/*
 * Walks a copied list of tracks by index: CurrentTrack reads the track at the index, Next advances
 * it up to the end, and Reset rewinds to the first.
 */
using System.Collections.Generic;

namespace Core.Audio
{
    /// <summary>
    /// Tracks played in order; done once Next has moved past the last one.
    /// </summary>
    public class PlayList
    {
        private readonly List<AudioInfo> _tracks;
        private int _index;

        public PlayList(IEnumerable<AudioInfo> tracks)
        {
            // An empty sequence is done at once, so CurrentTrack is null.
            _tracks = new List<AudioInfo>(tracks);
        }

        public AudioInfo CurrentTrack
        {
            get { return IsDone ? null : _tracks[_index]; }
        }

        public bool IsDone
        {
            get { return _index >= _tracks.Count; }
        }

        public void Reset()
        {
            _index = 0;
        }

        public void Next()
        {
            // The index stops at Count: with two tracks, three calls leave it at 2.
            if (!IsDone)
            {
                _index++;
            }
        }
    }
}
