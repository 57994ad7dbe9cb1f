/*
 * Wraps a BassAudioStreamer component behind a plain class. Construction finds or creates the
 * streamer in the scene and initialises it with the subclass's URL, and Play and Stop forward to
 * it.
 */
using UnityEngine;

using BassAudio;


namespace Radio
{
    public abstract class RadioPlayer
    {
        protected BassAudioStreamer _radioStreamer;

        private GameObject _streamerGameObject;

        protected string _streamURL = string.Empty;
        protected float _fadeTime = 1f;

        protected RadioPlayer(string url)
        {
            _streamURL = url;
            // This runs during construction, so the streamer is initialised before any call to
            // Play.
            InitStreamer();
        }

        public bool Play()
        {

            bool result = _radioStreamer.PlayStream();
            return result;
        }

        public void Stop()
        {
            _radioStreamer.StopStream();
        }
        
        public void Destroy()
        {
            _radioStreamer.Destroy();
            // Removes only the component; the GameObject holding it stays in the scene.
            GameObject.DestroyImmediate(_radioStreamer);
        }

        private void InitStreamer()
        {
            _radioStreamer = GameObject.FindObjectOfType<BassAudioStreamer>();
            if (_radioStreamer == null)
            {
                if (_streamerGameObject == null)
                {
                    _streamerGameObject = new GameObject();
                    _streamerGameObject.name = "BassAudioStreamer";
                }
                _radioStreamer = _streamerGameObject.AddComponent<BassAudioStreamer>();
            }
            else
            {
                _streamerGameObject = _radioStreamer.gameObject;
            }
            // An existing streamer in the scene is reused, but each new player still calls Init on
            // it with its own URL.
            _radioStreamer.Init(_streamURL);
        }
    }
}
