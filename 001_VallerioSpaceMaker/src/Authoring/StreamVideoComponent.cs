/*
 * Saves a StreamVideo's resource URL and loop flag, and records by instance ID which GameObjects
 * hold its VideoPlayer, AudioSource, RawImage and MediaStateView. Process adds or reuses a
 * StreamVideo and sets its stream URL and loop flag. Because NeedToBinding is true, PostBind runs
 * as a separate step. There, Bind uses the four binders to find those parts in the document,
 * reassigns them and then prepares playback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using RawImage = UnityEngine.UI.RawImage;

namespace Vallerio.SpaceMaker.Authoring
{
    public class StreamVideoComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.StreamVideo;
        public override bool NeedToBinding { get; } = true;
        
        public string            resoruceUrl;
        public bool              isLooping;
        
        /// <summary>
        /// Each binder holds the instance ID of the GameObject that carried that part; Build
        /// records an ID only when the part is set on the StreamVideo.
        /// </summary>
        public ComponentBinder<VideoPlayer>    videoPlayerBinder    = new ComponentBinder<VideoPlayer>();
        public ComponentBinder<AudioSource>    audioSourceBinder    = new ComponentBinder<AudioSource>();
        public ComponentBinder<RawImage>       rawImageBinder       = new ComponentBinder<RawImage>();
        public ComponentBinder<MediaStateView> mediaStateViewBinder = new ComponentBinder<MediaStateView>();

        public override void Process(GameObject gameObject)
        {
            var streamVideo = gameObject.TryGetOrAddComponent<StreamVideo>();
            if (streamVideo)
            {
                Solve(streamVideo);
            }
        }
        
        public override bool PostBind(BindingType type)
        {
            // Returns false, meaning the binding did not succeed, when the referenced GameObject
            // has no StreamVideo.
            var streamVideo = refNode.RefGameObject.GetComponent<StreamVideo>();
            if (streamVideo)
            {
                return Bind(streamVideo, type);
            }

            return false;
        }

        internal StreamVideoComponent Build(StreamVideo streamVideo)
        {
            base.Build(streamVideo);
            
            resoruceUrl = streamVideo.ResourceURL;
            isLooping   = streamVideo.isLooping;

            if (streamVideo.videoPlayer)
            {
                videoPlayerBinder.Build(streamVideo.videoPlayer.gameObject.GetInstanceID());
            }

            if (streamVideo.audioSource)
            {
                audioSourceBinder.Build(streamVideo.audioSource.gameObject.GetInstanceID());
            }

            if (streamVideo.rawImage)
            {
                rawImageBinder.Build(streamVideo.rawImage.gameObject.GetInstanceID());
            }

            if (streamVideo.mediaStateView)
            {
                mediaStateViewBinder.Build(streamVideo.mediaStateView.gameObject.GetInstanceID());
            }

            return this;
        }

        internal void Solve(StreamVideo streamVideo)
        {
            base.Solve(streamVideo);
            
            // The stored URL is passed as the second argument, and the first argument is an empty
            // string.
            streamVideo.SetStreamUrl("", resoruceUrl);
            streamVideo.isLooping = isLooping;
        }
        
        /// <summary>
        /// result starts true and is passed by reference to each binder's Solve, which can set it
        /// to false. OnPrepare runs only when result is still true at the end. When the Component
        /// flag is absent, no binder runs, result stays true and OnPrepare still runs.
        /// </summary>
        private bool Bind(StreamVideo streamVideo, BindingType type)
        {
            var result = true;
            if (type.HasFlag(BindingType.Component))
            {
                videoPlayerBinder.Solve(refDocument, ref result, videoPlayer =>
                {
                    streamVideo.videoPlayer = videoPlayer;
                });
                audioSourceBinder.Solve(refDocument, ref result, audioSource =>
                {
                    streamVideo.audioSource = audioSource;
                });
                rawImageBinder.Solve(refDocument, ref result, rawImage =>
                {
                    streamVideo.rawImage = rawImage;
                });
                mediaStateViewBinder.Solve(refDocument, ref result, stateView =>
                {
                    streamVideo.mediaStateView = stateView;
                });
            }
            
            if (result)
            {
                streamVideo.OnPrepare();
            }

            return result;
        }
    }
}
