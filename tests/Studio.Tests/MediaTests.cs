/*
 * Exercises StreamVideo, its MediaStateView overlay and StreamVideoWatcher on their own, outside
 * the studio scene. The constructor runs one host frame and builds a bare Canvas. Video
 * instantiates the bundle prefab under that Canvas while it is inactive, sets the stream address
 * and only then activates it, so the component first runs with its address already set. Tests wait
 * with Host.RunUntil for videoSize to be set as the sign that preparation is done, and play or
 * pause a video by clicking its overlay object through EventSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// Streamed videos with their play overlay: one video plays at a time.
    /// </summary>
    public class MediaTests : StudioTest
    {
        /// <summary>
        /// Both videos in the first test share this address.
        /// </summary>
        const string Stream = "https://media.example/video/a.mp4";

        // The video's bundle (README "Assets for the studio"): player, audio and picture, the overlay's icon and button.
        const string Bundle = "Video: Canvas+RawImage+VideoPlayer+AudioSource+StreamVideo\nVideo/State: MediaStateView+Button\nVideo/State/Icon: Image\n"
            + "Video/State: MediaStateView.stateImage=@Video/State/Icon\nVideo/State: MediaStateView.stateButton=@Video/State\n"
            + "Video: StreamVideo.videoPlayer=@Video\nVideo: StreamVideo.audioSource=@Video\nVideo: StreamVideo.rawImage=@Video\n"
            + "Video: StreamVideo.mediaStateView=@Video/State\n";

        readonly Player player = new Player(System.IO.TextWriter.Null);
        /// <summary>
        /// Every video is built under this Canvas, which the constructor creates.
        /// </summary>
        GameObject canvas;

        public MediaTests()
        {
            Host.Frame();
            canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
        }

        public override void Dispose()
        {
            player.Dispose();
            base.Dispose();
        }

        // The video prefab as the start builds it from its bundle, its overlay's button wired as the prefab holds it.
        StreamVideo Video(string name, string url)
        {
            var prefab = UnityEngine.AddressableAssets.Addressables.PrefabBuilder(Bundle);
            // An inactive prefab keeps the instance's Awake and OnEnable from running until the
            // address has been set.
            prefab.SetActive(false);
            var video = UnityEngine.Object.Instantiate(prefab, canvas.transform).GetComponent<StreamVideo>();
            video.name = name;
            video.StreamUrl = url;
            video.gameObject.SetActive(true);
            return video;
        }

        static GameObject Overlay(StreamVideo video) => video.mediaStateView.gameObject;

        /// <summary>
        /// Counts as playing only when both the picture and the sound play.
        /// </summary>
        static bool Playing(StreamVideo video) => video.videoPlayer.isPlaying && video.audioSource.isPlaying;

        [Fact]
        public void StartingOneVideoPausesTheOther()
        {
            var a = Video("A", Stream);
            var b = Video("B", Stream);
            // The wait has a limit of 10, and the assertion turns a timeout into a failure here.
            Assert.True(Host.RunUntil(() => a.videoSize != null && b.videoSize != null, 10));
            Assert.Same(a.videoPlayer.texture, a.rawImage.texture);
            Assert.Same(a.mediaStateView.play, a.mediaStateView.stateImage.sprite);
            // A prepared video shows play and rests on frame 0.
            Assert.Equal(0, a.videoPlayer.frame);

            // Playing A hides its overlay.
            EventSystem.Click(Overlay(a));
            Assert.True(Playing(a));
            Assert.False(Overlay(a).activeSelf);

            // Starting B pauses A, rather than stopping it, and shows A's overlay again.
            EventSystem.Click(Overlay(b));
            Assert.True(Playing(b));
            Assert.False(Playing(a));
            Assert.True(a.videoPlayer.isPaused);
            Assert.True(Overlay(a).activeSelf);

            // Starting A again pauses B in turn.
            EventSystem.Click(Overlay(a));
            Assert.True(Playing(a));
            Assert.True(b.videoPlayer.isPaused);
        }

        [Fact]
        public void OnlyAPlayingVideoPausesOrStopsAndAPausedOneSurvivesBeingHidden()
        {
            var video = Video("Video", Stream);
            var clicks = 0;
            // Counts the calls of the play callback.
            video.OnClickToPlayVideo = () => clicks++;
            Host.RunUntil(() => video.videoSize != null, 10);

            // Pause and Stop on a video that never played leave it prepared and its button
            // clickable.
            video.Pause();
            video.Stop();
            Assert.True(video.videoPlayer.isPrepared);
            Assert.True(video.mediaStateView.stateButton.interactable);

            // The overlay click plays the video and calls the callback once.
            EventSystem.Click(Overlay(video));
            // OnPlayIconClick then pauses it without calling the callback a second time, and the
            // overlay comes back.
            video.OnPlayIconClick();
            Assert.Equal(1, clicks);
            Assert.True(video.videoPlayer.isPaused);
            Assert.True(Overlay(video).activeSelf);

            // Hidden while paused, the video stays paused.
            video.gameObject.SetActive(false);
            Assert.True(video.videoPlayer.isPaused);

            video.gameObject.SetActive(true);
            Host.Frame();
            // After reactivation and a frame, a click plays it again and makes the second callback
            // call.
            EventSystem.Click(Overlay(video));
            Assert.Equal(2, clicks);
            Assert.True(Playing(video));

            // Hidden while playing, the video stops instead, loses its preparation and leaves the
            // overlay shown.
            video.gameObject.SetActive(false);
            Assert.False(video.videoPlayer.isPlaying);
            Assert.False(video.videoPlayer.isPrepared);
            Assert.True(Overlay(video).activeSelf);
        }

        [Fact]
        public void AVideoIsPreparedOnlyWithAUrlAndAnActivePlayer()
        {
            // An empty address and a disabled player: SetStreamUrl doesn't prepare, even after
            // three frames, and the overlay keeps the loading sprite.
            var video = Video("Video", "");
            video.videoPlayer.enabled = false;
            video.SetStreamUrl(Stream, "resource");
            Host.RunFrames(3);
            Assert.False(video.videoPlayer.isPrepared);
            Assert.Same(video.mediaStateView.loading, video.mediaStateView.stateImage.sprite);

            // Once the player is enabled, OnPrepare starts preparation from the URL.
            video.videoPlayer.enabled = true;
            video.OnPrepare();
            Assert.True(Host.RunUntil(() => video.videoSize != null, 10));
            Assert.Equal(Stream, video.videoPlayer.url);
            Assert.Equal(VideoSource.Url, video.videoPlayer.source);
            // Audio track 0 goes to the component's AudioSource.
            Assert.Same(video.audioSource, video.videoPlayer.GetTargetAudioSource(0));
        }

        [Fact]
        public void TheWatcherForgetsDestroyedPlayersAndOnesThatThrow()
        {
            var heard = new List<string>();
            var gone = Ui("Gone", canvas).AddComponent<RawImage>();
            var faulty = Ui("Faulty", canvas).AddComponent<RawImage>();
            var kept = Ui("Kept", canvas).AddComponent<RawImage>();
            var watcher = StreamVideoWatcher.Instance;

            // TryAddObserver is true for a new image and false for one already added or for null.
            Assert.True(watcher.TryAddObserver(gone, _ => heard.Add("gone")));
            Assert.True(watcher.TryAddObserver(faulty, _ =>
            {
                heard.Add("faulty");
                throw new InvalidOperationException();
            }));
            Assert.True(watcher.TryAddObserver(kept, hash => heard.Add(hash == kept.GetHashCode() ? "kept itself" : "kept")));
            Assert.False(watcher.TryAddObserver(kept, _ => heard.Add("twice")));
            Assert.False(watcher.TryAddObserver(null, _ => heard.Add("null")));

            // The frame lets the destroy take effect before any Notify.
            UnityEngine.Object.Destroy(gone.gameObject);
            Host.Frame();
            // Every remaining observer gets the notified image's hash code, so kept's own callback
            // hears its own hash here and a different one from Notify(faulty).
            watcher.Notify(kept);
            watcher.Notify(faulty);

            // gone is never called; faulty's exception doesn't stop kept from being called; and
            // faulty isn't called on the second Notify, so the one that threw was dropped.
            Assert.Equal(new[] { "faulty", "kept itself", "kept" }, heard);
        }

        [Fact]
        public void TheLoadingIconSpinsUntilAnotherStateSetsItUpright()
        {
            var view = Video("Video", "").mediaStateView;
            // 30 frames give 50 degrees at 100 degrees a second, so each host frame advances 1/60
            // s.
            Host.RunFrames(30);
            // 100 degrees a second for the 30 frames since Start put it in the loading state.
            Assert.True(Quaternion.Euler(0, 0, 50) == view.stateImage.transform.localRotation);

            // PlaceHolder sets the icon back upright by the next frame and makes the button
            // clickable.
            view.UpdateState(MediaStateView.State.PlaceHolder);
            Host.Frame();
            Assert.True(Quaternion.identity == view.stateImage.transform.localRotation);
            Assert.True(view.stateButton.interactable);

            // Playing hides the overlay's object at once.
            view.UpdateState(MediaStateView.State.Playing);
            Assert.False(view.gameObject.activeSelf);
        }
    }
}
