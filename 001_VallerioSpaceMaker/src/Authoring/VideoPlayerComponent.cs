/*
 * Saves and restores a VideoPlayer's source kind, playback flags and speed, render mode, aspect
 * ratio and audio output mode, along with the base behaviour settings. Build copies these from the
 * player and Solve writes them back in the same order, base fields first. Process gets the player
 * through TryGetOrAddComponent and applies the values only when that call yields a live component.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;


namespace Vallerio.SpaceMaker.Authoring
{
    public class VideoPlayerComponent : BehaviourComponent
    {
        public VideoSource source;
        public bool playOnAwake;
        public bool waitForFirstFrame;
        public bool isLooping;
        public float playbackSpeed;
        public VideoRenderMode renderMode;
        public VideoAspectRatio aspectRatio;
        public VideoAudioOutputMode audioOutputMode;

        public override ComponentType ComponentType { get; } = ComponentType.VideoPlayer;

        public override void Process(GameObject gameObject)
        {
            var videoPlayer = gameObject.TryGetOrAddComponent<VideoPlayer>();

            if (videoPlayer)
            {
                Solve(videoPlayer);
            }
        }

        /// <summary>
        /// Returns itself so the call can be chained.
        /// </summary>
        internal VideoPlayerComponent Build(VideoPlayer videoPlayer)
        {
            base.Build(videoPlayer);

            source = videoPlayer.source;
            playOnAwake = videoPlayer.playOnAwake;
            waitForFirstFrame = videoPlayer.waitForFirstFrame;
            isLooping = videoPlayer.isLooping;
            playbackSpeed = videoPlayer.playbackSpeed;
            renderMode = videoPlayer.renderMode;
            aspectRatio = videoPlayer.aspectRatio;
            audioOutputMode = videoPlayer.audioOutputMode;

            return this;
        }

        internal void Solve(VideoPlayer videoPlayer)
        {
            base.Solve(videoPlayer);

            videoPlayer.source = source;
            videoPlayer.playOnAwake = playOnAwake;
            videoPlayer.waitForFirstFrame = waitForFirstFrame;
            videoPlayer.isLooping = isLooping;
            videoPlayer.playbackSpeed = playbackSpeed;
            videoPlayer.renderMode = renderMode;
            videoPlayer.aspectRatio = aspectRatio;
            videoPlayer.audioOutputMode = audioOutputMode;
        }
    }
}
