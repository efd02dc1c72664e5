/*
 * Drives a placed media asset, either a video or an image, through Idle, Focus and Edit states on
 * top of AssetStateMachine. Start picks a branch from mediaType. For video it finds the stream,
 * player and state view and resolves the stored URL. For images it reads the path from the
 * ImageExporter and publishes it to ImageURLTracker. A source URL reaches a video through
 * SetMediaPath and SetRemoteMediaPath, and the player's URL-set callback then hands both URLs to
 * the stream. Images arrive through OpenFileBrowser and LoadImage, and SetImageRatio and
 * SetVideoRatio reshape the rect once the media size is known.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using LightShaft.Scripts;
using Vallerio.SpaceMaker.Authoring;
using VallerioUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RectTransform = UnityEngine.RectTransform;


namespace Vallerio.SpaceMaker
{
    public class MediaStateMachine : AssetStateMachine
    {
        /// <summary>
        /// Start branches on this value to decide which components to look up, so ConfigMediaType
        /// must run before Start to affect that lookup.
        /// </summary>
        [SerializeField] private MediaType mediaType;

        private StreamVideo streamVideo;
        private ImageExporter imageExporter;

        private MediaStateView mediaStateView;

        private RectTransform rectTransform;

        /// <summary>
        /// Source URL of the media. It is set in the inspector, by Start for images, or by
        /// LoadImage, SetRemoteMediaPath or SetMediaPath, and it is passed with the resolved URL to
        /// StreamVideo.SetStreamUrl.
        /// </summary>
        public string rscURL;

        /// <summary>
        /// Holds the broker's play-animation event once Bind subscribes to it.
        /// </summary>
        private Event<bool> isInteractable;

        private YoutubePlayer youtubePlayer;

        /// <summary>
        /// True from OpenFileBrowser until one frame after LoadImage finishes; IsEditing reports
        /// editing while it is set.
        /// </summary>
        private bool isFileBrowserOpened = false;

        /// <summary>
        /// Supplied through the DI attribute rather than assigned here; LoadImage uses it to obtain
        /// an image path for this asset.
        /// </summary>
        [DI(
            DIScope.Inherited,
            DIComponent.XRStudioScene
        )]
        private XRStudioSceneViewModel viewModel { get; }

        public override MachineType Type { get; } = MachineType.Media;
        /// <summary>
        /// The property initializer runs once per instance, so each machine gets its own Context
        /// from Build.
        /// </summary>
        protected override Context Context { get; } = Build();

        /// <summary>
        /// Registers three states on one Context, each given the context and a second state type:
        /// Focus for Idle, Edit for Focus and Focus for Edit.
        /// </summary>
        private static Context Build()
        {
            Context context = new Context();
            context.AddAll(new BaseState[]
            {
                new IdleState(context, StateType.Focus),
                new FocusState(context, StateType.Edit),
                new EditState(context, StateType.Focus)
            });
            return context;
        }

        protected override void Start()
        {
            base.Start();
            rectTransform = GetComponent<RectTransform>();
            switch (mediaType)
            {
                case MediaType.Video:
                    mediaStateView = GetComponentInChildren<MediaStateView>(true);
                    youtubePlayer = GetComponentInChildren<YoutubePlayer>();
                    // When the player reports its resolved URL, playback pauses, and that URL plus
                    // rscURL go to the stream, which leaves the view in Stop.
                    youtubePlayer.OnVideoPlayerUrlSet += url =>
                    {
                        youtubePlayer.Pause();
                        OnMedia(url, rscURL);
                    };
                    streamVideo = GetComponentInChildren<StreamVideo>();
                    mediaStateView.UpdateState(MediaStateView.State.PlaceHolder);
                    // A stream with no resource URL of its own falls back to rscURL. If both are
                    // empty, SetMediaPath is skipped and the placeholder stays.
                    if (string.IsNullOrEmpty(streamVideo.ResourceURL))
                    {
                        streamVideo.ResourceURL = rscURL;
                    }

                    if (!string.IsNullOrEmpty(streamVideo.ResourceURL))
                    {
                        SetMediaPath(streamVideo.ResourceURL);
                    }

                    // Video starts non-interactive; the observer added in Bind switches this on
                    // and off with the play-animation flag.
                    ConfigInteractability(false);
                    break;
                case MediaType.Image:
                    imageExporter = GetComponentInChildren<ImageExporter>(true);
                    rscURL = imageExporter.imagePath;
                    GetComponent<ImageURLTracker>().URL.Value = rscURL;
                    break;
            }
        }

        /// <summary>
        /// Only RawImage (video) assets subscribe to the play-animation flag. Other asset types return
        /// without observing.
        /// </summary>
        public void Bind(AssetType assetType)
        {
            if (assetType != AssetType.RawImage) return;
            isInteractable = StateBroker.IsPlayAnimation;
            isInteractable.AddObserver(this, isPlay =>
            {
                ConfigInteractability(isPlay);
                // With no stream URL, the view shows PlaceHolder whatever the play flag is. Pausing
                // happens only when a URL exists and play is off.
                if (string.IsNullOrEmpty(streamVideo.StreamUrl))
                {
                    mediaStateView.UpdateState(MediaStateView.State.PlaceHolder);
                }
                else if (isPlay)
                {
                    mediaStateView.UpdateState(MediaStateView.State.Playing);
                }
                else
                {
                    youtubePlayer.Pause();
                    mediaStateView.UpdateState(MediaStateView.State.Pause);
                }
            });
        }

        /// <summary>
        /// Maps RawImage to Video and InteriorFrame to Image; any other asset type leaves mediaType
        /// as it was.
        /// </summary>
        public void ConfigMediaType(AssetType assetType)
        {
            switch (assetType)
            {
                case AssetType.RawImage:
                    mediaType = MediaType.Video;
                    break;
                case AssetType.InteriorFrame:
                    mediaType = MediaType.Image;
                    break;
            }
        }

        /// <summary>
        /// Switches raycasting on the video image and state image, and the state button, together.
        /// It needs streamVideo and mediaStateView, which only the Video branch of Start assigns.
        /// </summary>
        public void ConfigInteractability(bool isPlay)
        {
            streamVideo.rawImage.raycastTarget = isPlay;
            mediaStateView.stateImage.raycastTarget = isPlay;
            mediaStateView.stateButton.interactable = isPlay;
        }

        /// <summary>
        /// Asks the view model for an image path keyed by this object's instance id and the asset's
        /// item id, then returns to the main thread before touching components.
        /// </summary>
        async UniTask LoadImage()
        {
            int assetId = this.transform.GetComponent<PlacedAsset>().assetMeta.itemId;
            int gameObjectId = this.GetInstanceID();
            string path = await viewModel.OpenImageFileByAssetId(gameObjectId, assetId);
            await UniTask.SwitchToMainThread();
            if (!string.IsNullOrEmpty(path))
            {
                // Takes the first ImageExporter found among the direct children of this object's
                // direct-child canvases, counting each object itself at both levels.
                foreach (var canvas in transform.GetComponentsInDirectChildren<Canvas>(includeSelf: true))
                {
                    imageExporter = canvas.transform.GetComponentsInDirectChildren<ImageExporter>(includeSelf: true).FirstOrDefault();
                    if (imageExporter != null) break;
                }
                
                BoxCollider boxCollider = GetComponent<BoxCollider>();
                // The collider size is multiplied by 100 and then reduced by 5; a 2 by 1.5
                // collider gives a 195 by 145 rect.
                imageExporter.GetComponent<RectTransform>().sizeDelta = new Vector2(boxCollider.size.x * 100 - 5, boxCollider.size.y * 100 - 5);

                imageExporter.gameObject.SetActive(true);
                imageExporter.LoadLocalImage(path);
                GetComponent<ImageURLTracker>().URL.Value = path;
                rscURL = path;
            }
            else if(mediaType == MediaType.Video)
            {
                // An empty path means nothing was picked, and a video view then shows the None
                // state.
                mediaStateView.UpdateState(MediaStateView.State.None);    
            }

            // Waits one more frame before clearing the flag, so IsEditing still reports editing on
            // the frame the image arrives.
            await UniTask.Yield();
            isFileBrowserOpened = false;
        }

        /// <summary>
        /// Entering Idle pauses a video. This runs after base.OnEnter even when the base returned
        /// early because play animation is on.
        /// </summary>
        protected override void OnEnter(PointerEventData eventData = null)
        {
            base.OnEnter(eventData);
            switch (CurrentState?.Type)
            {
                case StateType.Idle:
                    if (this.mediaType == MediaType.Video)
                    {
                        streamVideo.Pause();
                    }

                    break;
            }
        }

        /// <summary>
        /// Callers cannot await this async void method. The flag is raised first, and a frame
        /// passes before LoadImage starts. LoadImage is fired without awaiting, and only the Image
        /// type loads anything.
        /// </summary>
        public async void OpenFileBrowser()
        {
            isFileBrowserOpened = true;
            await UniTask.Yield();
            
            switch (mediaType)
            {
                case MediaType.Image:
                    LoadImage().Forget();
                    break;
            }
        }

        /// <summary>
        /// Waits frame by frame until the exporter reports an image size, then stretches the rect
        /// to the image's aspect.
        /// </summary>
        public async UniTask SetImageRatio()
        {
            await UniTask.WaitUntil(() => imageExporter.imageSize.HasValue);
            CalMediaSize(imageExporter.imageSize.Value, out float widthRatio, out float heightRatio);
            SetRectSize(widthRatio, heightRatio);
        }
        
        /// <summary>
        /// Same as SetImageRatio, but waits for the stream's video size.
        /// </summary>
        public async UniTask SetVideoRatio()
        {
            await UniTask.WaitUntil(() => streamVideo.videoSize.HasValue);
            CalMediaSize(streamVideo.videoSize.Value, out float widthRatio, out float heightRatio);
            SetRectSize(widthRatio, heightRatio);
        }

        /// <summary>
        /// Only a video whose stream exists records the URL and asks youtubePlayer to preload it;
        /// images and a missing stream do nothing.
        /// </summary>
        public void SetRemoteMediaPath(string remoteURL)
        {
            switch (mediaType)
            {
                case MediaType.Video:
                {
                    if (streamVideo != null)
                    {
                        rscURL = remoteURL;
                        youtubePlayer.PreLoadVideo(remoteURL);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Always stores the argument, even when it is empty, and then returns on empty. If the
        /// stream or exporter already has a path, nothing more happens. Otherwise OnMedia forwards
        /// to SetRemoteMediaPath, which acts only for video.
        /// </summary>
        public void SetMediaPath(string rscURL)
        {
            Debug.Log(">>> SetMediaPath");
            
            this.rscURL = rscURL;

            if (string.IsNullOrEmpty(rscURL)) return;
            var path = "";

            switch (mediaType)
            {
                case MediaType.Video:
                    if (streamVideo != null)
                    {
                        path = streamVideo.StreamUrl;
                    }

                    break;
                case MediaType.Image:
                    if (imageExporter != null)
                    {
                        path = imageExporter.imagePath;
                    }

                    break;
            }

            if (string.IsNullOrEmpty(path))
            {
                OnMedia(rscURL).Forget();
                return;
            }
        }

        async UniTask OnMedia(string rscURL)
        {
            SetRemoteMediaPath(rscURL);
        }

        /// <summary>
        /// Hands the resolved URL and the source URL to the stream and shows the Stop state; the
        /// Image case does nothing.
        /// </summary>
        private void OnMedia(string remoteRscURL, string rscURL)
        {
            switch (mediaType)
            {
                case MediaType.Video:
                    if (streamVideo == null) return;
                    streamVideo.SetStreamUrl(remoteRscURL, rscURL);
                    mediaStateView.UpdateState(MediaStateView.State.Stop);
                    break;

                case MediaType.Image:
                    break;
            }
        }

        /// <summary>
        /// Multiplies the current size, so each call scales again from whatever size the rect has
        /// at that moment.
        /// </summary>
        private void SetRectSize(float widthRatio, float heightRatio)
        {
            Vector2 originalSize = rectTransform.sizeDelta;
            rectTransform.sizeDelta = new Vector2(originalSize.x * widthRatio, originalSize.y * heightRatio);
        }

        /// <summary>
        /// Keeps the shorter side at 1 and scales the longer side by the aspect. For example, 1920
        /// by 1080 gives 1.78 and 1, 1080 by 1920 gives 1 and 1.78, and a square gives 1 and 1.
        /// </summary>
        private void CalMediaSize(Vector2 size, out float widthRatio, out float heightRatio)
        {
            var width = size.x;
            var height = size.y;
            var isHeightLarger = width < height;
            widthRatio = isHeightLarger ? 1f : width / height;
            heightRatio = isHeightLarger ? height / width : 1f;
        }

        /// <summary>
        /// An open file browser counts as editing before any of the base checks run.
        /// </summary>
        public override bool IsEditing()
        {
            if (isFileBrowserOpened)
            {
                return true;
            }
            return base.IsEditing();
        }

        public enum MediaType
        {
            Video,
            Image,
        }
    }
}
