/*
 * Plays an internet audio stream through the native BASS library and keeps it going across Unity
 * lifecycle events. Init starts the library, enables playlist URLs and opens a stream handle from
 * the URL. PlayStream, StopStream and PauseStream act on that handle, and PlayStream recreates the
 * handle from the stored URL whenever _setup is false or the handle is zero. FixedUpdate polls the
 * channel state; on a stall it registers a stall sync and clears _setup, so the next PlayStream
 * rebuilds the stream. Destroy releases the handle and the library, and application pause and quit
 * route into these same methods.
 */
using UnityEngine;

using System;
using System.Runtime.InteropServices;

using Radio;


public interface IBassAudioStreamer
{
    void Destroy();
}


namespace BassAudio
{
    public class BassAudioStreamer : MonoBehaviour, IBassAudioStreamer
    {
        // BASS_Init flags
        public enum flags : int
        {
            BASS_DEFAULT = 0,
        }

        // BASS_SetConfig config flags
        public enum configs : int
        {
            BASS_CONFIG_NET_PLAYLIST = 21,	// enable playlists
        }

        // BASS_ChannelIsActive return values
        public enum stream_state : int
        {
            BASS_ACTIVE_STOPPED = 0,
            BASS_ACTIVE_PLAYING = 1,
            BASS_ACTIVE_STALLED = 2,
            BASS_ACTIVE_PAUSED = 3,
        }

        // BASS_ChannelSetAttribute channel attributes
        public enum channel_attributes : int
        {
            BASS_ATTRIB_NET_RESUME = 9,		// amount to pre-buffer when stalled, 0-100
        }

        public enum BASSSync : int
        {
            BASS_SYNC_STALL = 6,		// playback of file/stream has stalled	
        }

        /// <summary>
        /// Matches the native callback shape taken by BASS_ChannelSetSync; HandleSyncProc is the
        /// only method bound to it here.
        /// </summary>
        public delegate void SYNCPROC(int stream, int channel, int data, IntPtr user);

        /// <summary>
        /// Holding the delegate in a field keeps it reachable for the garbage collector while
        /// native code may still call it; it is created lazily on the first stall.
        /// </summary>
        private volatile SYNCPROC _syncProc;

        /// <summary>
        /// In BASS, device -1 selects the default output device; Init passes 44100 Hz and no flags.
        /// </summary>
        [DllImport("bass", EntryPoint = "BASS_Init")]
        public static extern bool BASS_Init(int device, int freq, int flag, IntPtr hwnd, IntPtr clsid);

        [DllImport("bass", EntryPoint = "BASS_SetConfig")]
        public static extern bool BASS_SetConfig(configs config, int valuer);

        [DllImport("bass", EntryPoint = "BASS_Update")]
        public static extern bool BASS_Update(int length);

        [DllImport("bass", EntryPoint = "BASS_StreamCreateURL")]
        public static extern int BASS_StreamCreateURL(String url, int offset, flags Flag, IntPtr dproc, IntPtr user);

        [DllImport("bass", EntryPoint = "BASS_ChannelPlay")]
        public static extern bool BASS_ChannelPlay(int stream, bool restart);

        [DllImport("bass", EntryPoint = "BASS_ChannelStop")]
        public static extern bool BASS_ChannelStop(int stream);

        [DllImport("bass", EntryPoint = "BASS_ChannelPause")]
        public static extern bool BASS_ChannelPause(int stream);

        [DllImport("bass", EntryPoint = "BASS_ChannelIsActive")]
        public static extern stream_state BASS_ChannelIsActive(int stream);

        [DllImport("bass", EntryPoint = "BASS_ChannelSetAttribute")]
        public static extern void BASS_ChannelSetAttribute(int stream, channel_attributes attr, float resume);

        /// <summary>
        /// Returns a sync handle, or 0 on failure, which FixedUpdate checks.
        /// </summary>
        [DllImport("bass", EntryPoint = "BASS_ChannelSetSync")]
        public static extern int BASS_ChannelSetSync(int stream, BASSSync type, long param, SYNCPROC proc, IntPtr user);

        [DllImport("bass", EntryPoint = "BASS_SetVolume")]
        public static extern bool BASS_SetVolume(float volume);

        [DllImport("bass", EntryPoint = "BASS_GetVolume")]
        public static extern float BASS_GetVolume();

        [DllImport("bass", EntryPoint = "BASS_StreamFree")]
        public static extern bool BASS_StreamFree(int stream);

        [DllImport("bass", EntryPoint = "BASS_Free")]
        public static extern bool BASS_Free();

        [DllImport("bass", EntryPoint = "BASS_ErrorGetCode")]
        public static extern int BASS_ErrorGetCode();

        /// <summary>
        /// The URL given to Init, reused whenever PlayStream has to recreate the stream.
        /// </summary>
        private string _streamURL;

        /// <summary>
        /// BASS stream handle, where 0 means no stream exists; most methods check it before acting
        /// on the channel.
        /// </summary>
        private int _stream;

        /// <summary>
        /// True once a stream was created; cleared by Destroy and by a registered stall sync,
        /// either of which makes PlayStream rebuild the stream.
        /// </summary>
        private bool _setup;


        public void Init(string streamURL)
        {
            _streamURL = streamURL;

            // Short-circuit evaluation skips SetConfig when BASS_Init fails, and stream creation
            // runs only if both calls succeed.
            if (BASS_Init(-1, 44100, 0, IntPtr.Zero, IntPtr.Zero) && BASS_SetConfig(configs.BASS_CONFIG_NET_PLAYLIST, 1))
            {
                _setup = InitStreamer(_streamURL);
            }

            // _setup stays false if any step fails, so a later PlayStream retries stream creation
            // from _streamURL.
            if (_setup == false)
            {
                Debug.LogError("[Init] BASS Error Code = " + BASS_ErrorGetCode());
            }
        }

        public bool PlayStream()
        {
            // For example, after a stall sync has set _setup to false while _stream is still
            // nonzero, the old handle is freed first so it is not leaked, and then a new one is
            // created.
            if (_setup == false || _stream == 0)
            {
                if (_stream != 0)
                {
                    BASS_StreamFree(_stream);
                    _stream = 0;
                }
                _setup = InitStreamer(_streamURL);
            }

            if (_stream != 0)
            {
                // restart false continues from the current position, so a paused stream resumes
                // rather than starting over.
                bool result = BASS_ChannelPlay(_stream, false);

                if (result)
                {
                    return true;
                }
                else
                {
                    Debug.LogError("[Play] BASS Error Code = " + BASS_ErrorGetCode());
                }
            }
            Debug.LogError("[Play] _stream == 0");
            return false;
        }

        public void StopStream()
        {
            if (_stream != 0)
            {
                BASS_ChannelStop(_stream);
            } else if (_setup)
            {
                Debug.LogError("[Stop] _stream == 0");
            }
        }

        public void PauseStream()
        {
            if (_stream != 0)
            {
                // Only a playing channel is paused; a stalled or stopped channel is left as it is.
                if (GetStreamState() == stream_state.BASS_ACTIVE_PLAYING)
                {
                    BASS_ChannelPause(_stream);
                }
            }
            else
            {
                Debug.LogError("[Pause] _stream == 0");
            }
        }

        public void Destroy()
        {
            if (_stream != 0)
            {
                BASS_StreamFree(_stream);
                _stream = 0;
            }
            // After the handle is freed, this releases the whole BASS library, not just the
            // stream.
            BASS_Free();
            _setup = false;
        }

        private stream_state GetStreamState()
        {
            stream_state state = BASS_ChannelIsActive(_stream);

            return state;
        }

        private bool InitStreamer(string url)
        {
            // Offset 0 starts at the beginning, with no download callback or user data. A zero
            // handle means creation failed, and the error code is logged.
            _stream = BASS_StreamCreateURL(url, 0, flags.BASS_DEFAULT, IntPtr.Zero, IntPtr.Zero);

            if (_stream != 0)
            {
                return true;
            }
            else
            {
                Debug.LogError("[Init] BASS Error Code = " + BASS_ErrorGetCode());
            }
            return false;
        }

        /// <summary>
        /// Polls the channel on every physics step; nothing happens until a stream exists.
        /// </summary>
        void FixedUpdate()
        {

            if (_stream == 0)
            {
                return;
            }

            stream_state state = GetStreamState();


            if (state == stream_state.BASS_ACTIVE_STALLED)
            {
                // The delegate is created once and a new sync is registered on every step the
                // channel remains stalled.
                if (_syncProc == null)
                {
                    _syncProc = HandleSyncProc;
                }

                var res = BASS_ChannelSetSync(_stream, BASSSync.BASS_SYNC_STALL, 0, _syncProc, IntPtr.Zero);
                if (res == 0)
                {
                    Debug.LogError("BASS Error Code = " + BASS_ErrorGetCode());
                    
                }
                else
                {
                    // Clearing _setup after a successful registration makes the next PlayStream
                    // free and recreate the stream.
                    _setup = false;
                }
            }
        }

        /// <summary>
        /// Only logs the values BASS passes in and changes no state.
        /// </summary>
        void HandleSyncProc(int stream, int channel, int data, IntPtr user)
        {
            Debug.Log(String.Format("Sync callback: stream = {0}, channel = {1}, data = {2}, user = {3}", stream, channel, data, user));
        }


        /// <summary>
        /// Pausing the app pauses a playing stream. On resume, playback restarts only if the
        /// channel is in the paused state, so a stopped stream stays stopped.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                PauseStream();
            }
            else
            {
                if (GetStreamState() == stream_state.BASS_ACTIVE_PAUSED)
                {
                    PlayStream();
                }
            }
        }

        /// <summary>
        /// Quitting releases the stream and the BASS library.
        /// </summary>
        void OnApplicationQuit()
        {
            Destroy();
        }
    }
}
