/*
 * Plays a video from a URL into a RawImage. Audio is routed through an AudioSource, and a
 * MediaStateView shows the loading, waiting, playing, paused and stopped states. Enabling the
 * component or setting a URL prepares the video and leaves it paused on frame 0; a click on the
 * play icon then either starts it through a coroutine or resumes it. Two flags, firstRun and
 * isPaused, gate every play, pause and stop call. Each instance registers with StreamVideoWatcher,
 * so starting one video pauses every other registered one.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Vallerio.SpaceMaker.Authoring
{
    public class StreamVideo : MonoBehaviour
    {
        public static readonly string[] SAMPLE_URL =
        {
            "https://media.example/video/sample-intro.mp4",
            "https://media.example/video/sample-tracking-test.mp4",
            "https://media.example/video/showcase/sample-apparel.mp4",
            "https://media.example/video/showcase/sample-scroll.mp4",
            "https://media.example/video/showcase/sample-single-feed.mp4",
            "https://media.example/video/demo/sample-demo-video.mp4",
            "https://media.example/video/demo/sample-park.mp4"
        };

        public string StreamUrl
        {
            get => streamUrl;
            set => streamUrl = value;
        }
        public string ResourceURL
        {
            get => resourceURL;
            set => resourceURL = value;
        }

        [SerializeField] private string streamUrl;

        [SerializeField] public VideoPlayer videoPlayer;
        [SerializeField] public AudioSource audioSource;
        [SerializeField] public RawImage rawImage;
        [SerializeField] public MediaStateView mediaStateView;

        [SerializeField] public bool isLooping = true;

        private readonly VideoClip videoToPlay = null;

        /// <summary>
        /// True until PlayVideo starts, and true again after a stop. isPaused becomes true only
        /// when a pause is taken during playback.
        /// </summary>
        private bool firstRun = true;
        private bool isPaused;
        private bool isOnPrepare;
        private string resourceURL;
        /// <summary>
        /// Pixel size of the video texture. It stays null until preparation finishes.
        /// </summary>
        public Vector2? videoSize;

        public Action OnClickToPlayVideo;

        private void Start()
        {
            mediaStateView.UpdateState(MediaStateView.State.Loading);
            // When paused after a first run, the click resumes playback and raises
            // OnClickToPlayVideo. Otherwise it starts PlayVideo through FirstPlay.
            mediaStateView.OnClickPlayIcon = () =>
            {
                if (InternalPlay())
                {
                    OnClickToPlayVideo?.Invoke();
                }
                else
                {
                    FirstPlay();
                }
            };
            // The callback receives the hash of whichever instance began playing.
            StreamVideoWatcher.Instance.TryAddObserver(this, OnReceivedPlaying);
        }

        private void OnEnable()
        {
            OnPrepare();
        }

        private void OnDisable()
        {
            // Acts only while the video is playing and not paused, so a paused video stays paused.
            InternalStop();
        }

        private void OnDestroy()
        {
            StreamVideoWatcher.Instance.Remove(this);
        }

        public void SetStreamUrl(string url, string resourceURL)
        {
            StreamUrl = url;
            ResourceURL = resourceURL;
            OnPrepare();
        }

        /// <summary>
        /// Raises the callback and then pauses. The pause takes effect only during playback.
        /// </summary>
        public void OnPlayIconClick()
        {
            OnClickToPlayVideo?.Invoke();
            InternalPause();
        }

        public void OnPrepare()
        {
            if (string.IsNullOrEmpty(StreamUrl))
            {
                return;
            }

            // Skips preparation while the player is inactive. OnEnable calls OnPrepare again when
            // the object is re-enabled.
            if (!videoPlayer.isActiveAndEnabled)
            {
                return;
            }

            PrepareVideo(StreamUrl).Forget();
        }

        public void Pause()
        {
            InternalPause();
        }

        public void Stop()
        {
            InternalStop();
        }

        protected async UniTask PrepareVideo(string url)
        {
            await UniTask.SwitchToMainThread();
            videoPlayer.playOnAwake = false;
            audioSource.playOnAwake = false;

            audioSource.Pause();

            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

            // Routes audio track 0 into audioSource, so pausing or stopping the video also has to
            // pause or stop that source.
            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);

            if (string.IsNullOrEmpty(url))
            {
                // Local contents
                videoPlayer.source = VideoSource.VideoClip;
                videoPlayer.clip = videoToPlay;
            }
            else
            {
                // Streaming contents
                videoPlayer.source = VideoSource.Url;
                videoPlayer.url = url;
            }

            videoPlayer.Prepare();

            // Checks once per frame until the player reports it is prepared.
            await UniTask.WaitUntil(() => videoPlayer != null && videoPlayer.isPrepared);
            isOnPrepare = videoPlayer.isPrepared;

            rawImage.texture = videoPlayer.texture;
            videoSize = new Vector2(videoPlayer.texture.width, videoPlayer.texture.height);

            // Play, then Pause, then a seek to frame 0 leaves the player paused at the start,
            // ready for PlayVideo.
            videoPlayer.Play();
            videoPlayer.Pause();
            videoPlayer.frame = 0;

            mediaStateView.UpdateState(MediaStateView.State.Wait);
        }

        /// <summary>
        /// Notifies the watcher so that other videos pause, then yields every frame while the
        /// player reports playing. The coroutine ends once the video pauses, stops or finishes.
        /// </summary>
        private System.Collections.IEnumerator PlayVideo()
        {
            firstRun = false;
            mediaStateView.UpdateState(MediaStateView.State.Playing);
            StreamVideoWatcher.Instance.Notify(this);
            videoPlayer.isLooping = isLooping;
            videoPlayer.Play();
            audioSource.Play();
            Debug.Log("Playing Video");
            while (videoPlayer.isPlaying)
            {
                yield return null;
            }

            Debug.Log("Done Playing Video");
        }

        /// <summary>
        /// Returns whether a stop happened. It resets firstRun so the next click goes through
        /// FirstPlay again.
        /// </summary>
        private bool InternalStop()
        {
            if (!firstRun && !isPaused)
            {
                videoPlayer.Stop();
                audioSource.Stop();
                isPaused = false;
                firstRun = true;
                mediaStateView.UpdateState(MediaStateView.State.Stop);

                return true;
            }

            return false;
        }

        private bool InternalPause()
        {
            if (!firstRun && !isPaused)
            {
                videoPlayer.Pause();
                audioSource.Pause();
                isPaused = true;
                mediaStateView.UpdateState(MediaStateView.State.Pause);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resumes only from a pause; it returns false on a first run or while already playing.
        /// </summary>
        private bool InternalPlay()
        {
            if (!firstRun && isPaused)
            {
                videoPlayer.Play();
                audioSource.Play();
                isPaused = false;
                mediaStateView.UpdateState(MediaStateView.State.Playing);
                StreamVideoWatcher.Instance.Notify(this);
                return true;
            }

            return false;
        }

        private void FirstPlay()
        {
            StartCoroutine(PlayVideo());
        }

        /// <summary>
        /// The notification for this instance's own hash is ignored, so only the other videos
        /// pause.
        /// </summary>
        private void OnReceivedPlaying(int hashcode)
        {
            if (GetHashCode() != hashcode)
            {
                InternalPause();
            }
        }
    }
}
