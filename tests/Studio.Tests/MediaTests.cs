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
        const string Stream = "https://media.example/video/a.mp4";

        readonly Sprite play = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        readonly Sprite loading = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        GameObject canvas;

        public MediaTests()
        {
            Host.Frame();
            canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
        }

        // The video prefab: player, audio and picture, with the overlay's icon and button on one object.
        StreamVideo Video(string name, string url)
        {
            var go = Ui(name, canvas);
            go.SetActive(false);
            var view = Ui("State", go).AddComponent<MediaStateView>();
            view.stateImage = Ui("Icon", view.gameObject).AddComponent<Image>();
            view.stateButton = view.gameObject.AddComponent<Button>();
            view.stateButton.onClick.AddListener(view.OnPlayIconClick);
            view.play = view.pause = view.stop = play;
            view.loading = loading;
            var video = go.AddComponent<StreamVideo>();
            video.videoPlayer = go.AddComponent<VideoPlayer>();
            video.audioSource = go.AddComponent<AudioSource>();
            video.rawImage = go.AddComponent<RawImage>();
            video.mediaStateView = view;
            video.StreamUrl = url;
            go.SetActive(true);
            return video;
        }

        static GameObject Overlay(StreamVideo video) => video.mediaStateView.gameObject;

        static bool Playing(StreamVideo video) => video.videoPlayer.isPlaying && video.audioSource.isPlaying;

        [Fact]
        public void StartingOneVideoPausesTheOther()
        {
            var a = Video("A", Stream);
            var b = Video("B", Stream);
            Assert.True(Host.RunUntil(() => a.videoSize != null && b.videoSize != null, 10));
            Assert.Same(a.videoPlayer.texture, a.rawImage.texture);
            Assert.Same(play, a.mediaStateView.stateImage.sprite);
            Assert.Equal(0, a.videoPlayer.frame);

            EventSystem.Click(Overlay(a));
            Assert.True(Playing(a));
            Assert.False(Overlay(a).activeSelf);

            EventSystem.Click(Overlay(b));
            Assert.True(Playing(b));
            Assert.False(Playing(a));
            Assert.True(a.videoPlayer.isPaused);
            Assert.True(Overlay(a).activeSelf);

            EventSystem.Click(Overlay(a));
            Assert.True(Playing(a));
            Assert.True(b.videoPlayer.isPaused);
        }

        [Fact]
        public void OnlyAPlayingVideoPausesOrStopsAndAPausedOneSurvivesBeingHidden()
        {
            var video = Video("Video", Stream);
            var clicks = 0;
            video.OnClickToPlayVideo = () => clicks++;
            Host.RunUntil(() => video.videoSize != null, 10);

            video.Pause();
            video.Stop();
            Assert.True(video.videoPlayer.isPrepared);
            Assert.True(video.mediaStateView.stateButton.interactable);

            EventSystem.Click(Overlay(video));
            video.OnPlayIconClick();
            Assert.Equal(1, clicks);
            Assert.True(video.videoPlayer.isPaused);
            Assert.True(Overlay(video).activeSelf);

            video.gameObject.SetActive(false);
            Assert.True(video.videoPlayer.isPaused);

            video.gameObject.SetActive(true);
            Host.Frame();
            EventSystem.Click(Overlay(video));
            Assert.Equal(2, clicks);
            Assert.True(Playing(video));

            video.gameObject.SetActive(false);
            Assert.False(video.videoPlayer.isPlaying);
            Assert.False(video.videoPlayer.isPrepared);
            Assert.True(Overlay(video).activeSelf);
        }

        [Fact]
        public void AVideoIsPreparedOnlyWithAUrlAndAnActivePlayer()
        {
            var video = Video("Video", "");
            video.videoPlayer.enabled = false;
            video.SetStreamUrl(Stream, "resource");
            Host.RunFrames(3);
            Assert.False(video.videoPlayer.isPrepared);
            Assert.Same(loading, video.mediaStateView.stateImage.sprite);

            video.videoPlayer.enabled = true;
            video.OnPrepare();
            Assert.True(Host.RunUntil(() => video.videoSize != null, 10));
            Assert.Equal(Stream, video.videoPlayer.url);
            Assert.Equal(VideoSource.Url, video.videoPlayer.source);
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

            Assert.True(watcher.TryAddObserver(gone, _ => heard.Add("gone")));
            Assert.True(watcher.TryAddObserver(faulty, _ =>
            {
                heard.Add("faulty");
                throw new InvalidOperationException();
            }));
            Assert.True(watcher.TryAddObserver(kept, hash => heard.Add(hash == kept.GetHashCode() ? "kept itself" : "kept")));
            Assert.False(watcher.TryAddObserver(kept, _ => heard.Add("twice")));
            Assert.False(watcher.TryAddObserver(null, _ => heard.Add("null")));

            UnityEngine.Object.Destroy(gone.gameObject);
            Host.Frame();
            watcher.Notify(kept);
            watcher.Notify(faulty);

            Assert.Equal(new[] { "faulty", "kept itself", "kept" }, heard);
        }

        [Fact]
        public void TheLoadingIconSpinsUntilAnotherStateSetsItUpright()
        {
            var view = Video("Video", "").mediaStateView;
            Host.RunFrames(30);
            // 100 degrees a second for the 30 frames since Start put it in the loading state.
            Assert.True(Quaternion.Euler(0, 0, 50) == view.stateImage.transform.localRotation);

            view.UpdateState(MediaStateView.State.PlaceHolder);
            Host.Frame();
            Assert.True(Quaternion.identity == view.stateImage.transform.localRotation);
            Assert.True(view.stateButton.interactable);

            view.UpdateState(MediaStateView.State.Playing);
            Assert.False(view.gameObject.activeSelf);
        }
    }
}
