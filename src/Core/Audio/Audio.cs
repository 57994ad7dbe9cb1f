/*
 * Plays audio clips on one AudioSource per channel object, either singly or from a playlist, with
 * optional volume fades; it also offers a camera frustum visibility test for renderers. Every Play
 * overload builds an AudioInfo and ends in Play(AudioInfo). That method starts a coroutine which
 * waits out any fade-out, plays the clip from zero volume, ramps up, waits for the rest of the
 * clip and then calls OnTrackFinished. OnTrackFinished notifies the listener and the event, then
 * replays a looping track or advances the playlist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Data;

public static class RendererExtensions
{
	/// <summary>
	/// Tests the renderer's world-space bounding box against the camera's six frustum planes.
	/// Occlusion is not considered, so a box hidden behind other geometry still counts as visible.
	/// </summary>
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		var planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}
}
namespace Core.Audio {
    public class AudioChannel : MonoBehaviour, IAudioChannel {
        public IDynamicContext Context { get; private set; }
        public AudioSource Source { get; set; }

        private PlayList _playList;
        private bool _loopPlayList;
        private bool _fadingOut;

        /// <summary>
        /// The source has playOnAwake and loop turned off because looping is done by rescheduling
        /// in OnTrackFinished. A null parent leaves the object at the scene root.
        /// </summary>
        public static AudioChannel Create(string name, GameObject parent, IDynamicContext context) {
            AudioChannel audio = null;
            audio = new GameObject(name).AddComponent<AudioChannel>();
            audio.Context = context;
            audio.Source = audio.gameObject.AddComponent<AudioSource>();
            audio.Source.playOnAwake = false;
            audio.Source.loop = false;

            if (null != parent) {
                audio.transform.parent = parent.transform;
            }
            return audio;
        }

        public TrackListener
        Play(PlayList playList, bool loop = false, float fadeInTime = 0) {
            _playList = playList;
            _loopPlayList = loop;
            // The loop flag applies to the whole playlist and is kept in _loopPlayList, so the
            // current track itself is played without looping.
            return Play(playList.CurrentTrack, fadeInTime);
        }

        public TrackListener
        Play(AudioClip clip, bool loop = false, float fadeInTime = 0) {
            AudioInfo info = new AudioInfo();
            info.Name = clip.name;
            info.Clip = clip;
            info.IsLoop = loop;
            return Play(info, fadeInTime);
        }

        public TrackListener
        Play(string name, bool loop = false, float fadeInTime = 0) {
            AudioInfo info = new AudioInfo();
            info.Name = name;
            info.Clip = Context.Evaluate<AudioClip>(name);
            info.IsLoop = loop;
            return Play(info, fadeInTime);
        }

        public TrackListener
        Play(AudioInfo track, float fadeInTime = 0) {
            // A track with no clip schedules nothing and returns null, so callers must check the
            // returned listener.
            if (null == track.Clip) {
                return null;
            }

            var trackListener = new TrackListener();
            StartCoroutine(SchedulePlayStopTrack(new TrackEventArgs(track, trackListener), fadeInTime));
            return trackListener;
        }

        public event EventHandler<AudioChannel, TrackEventArgs> TrackFinishPlaying;

        public void Stop(float fadeOutTime = 0) {
            // Stopping all coroutines also cancels a pending SchedulePlayStopTrack, so its finish
            // callbacks and playlist advance never run.
            StopAllCoroutines();
            StartCoroutine(FadeOutAndStop(fadeOutTime));
        }

        private IEnumerator
        FadeOutAndStop(float fadeOutTime) {
            if (fadeOutTime > 0) {
                // While this flag is set, a Play started during the fade waits in
                // SchedulePlayStopTrack until the fade ends.
                _fadingOut = true;
                float startVolume = Source.volume;
                float time = 0;
                while (time < fadeOutTime) {
                    yield return new WaitForEndOfFrame();
                    time += Time.deltaTime;
                    Source.volume = Mathf.Lerp(startVolume, 0, time/fadeOutTime);
                }
            }

            if (Source != null) {
                Source.Stop();
            }
            _fadingOut = false;
        }

        protected virtual void
        OnTrackFinished(TrackEventArgs e) {
            if (null != e.TrackListener.OnFinish) {
                e.TrackListener.OnFinish();
            }
            if (TrackFinishPlaying != null) {
                TrackFinishPlaying(this, e);
            }

            if (e.Track.IsLoop) {
                // A looping track is scheduled again with no fade-in.
                Play(e.Track);
            }
            else if (_playList != null && !_playList.IsDone) {
                _playList.Next();
                // A looping playlist starts again from its first track after the last one.
                if (_playList.IsDone && _loopPlayList) {
                    _playList.Reset();
                }
                // Checks again after Next so that reaching the end of a playlist that does not
                // loop stops playback instead of replaying.
                if (!_playList.IsDone) {
                    Play(_playList, _loopPlayList);
                }
            }
        }

        private IEnumerator SchedulePlayStopTrack(TrackEventArgs e, float fadeInTime) {
            while (_fadingOut) {
                yield return null;
            }
            // The track starts silent so that the fade-in ramps up from zero. With no fade-in, the
            // volume jumps straight to 1 below.
            Source.volume = 0;
            Source.PlayOneShot(e.Track.Clip);

            if (fadeInTime > 0) {
                float time = 0;
                while (time < fadeInTime) {
                    yield return new WaitForEndOfFrame();
                    time += Time.deltaTime;
                    Source.volume = Mathf.Lerp(0, 1, time/fadeInTime);
                }
            }
            Source.volume = 1;
            // Waits for the rest of the clip. For a 10 s clip with a 2 s fade-in, the fade took
            // about 2 s, so this waits 8 s more before the finish handling.
            yield return new WaitForSeconds(e.Track.Clip.length - fadeInTime);
            OnTrackFinished(e);
        }
    }
}
