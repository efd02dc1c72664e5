/*
 * Captures an AutoPlayLayer's list of play frames and later restores that list onto a GameObject.
 * Build copies the frames into autoPlayFrames. When the layer asks to publish, the async Build
 * overload first uploads each unpublished frame's local thumbnail file and stores the returned
 * remote path on that frame. Process adds or fetches an AutoPlayLayer, activates its GameObject
 * and hands it the stored frames. Because NeedToDynamicProcess is true, DynamicProcess runs
 * afterwards and resolves a download URI for each published frame's thumbnail.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
namespace Vallerio.SpaceMaker.Authoring
{
    public class AutoPlayLayerComponent : BehaviourComponent
    {
        /// <summary>
        /// Set to true so that DynamicProcess is run in addition to Process.
        /// </summary>
        public override bool NeedToDynamicProcess { get; } = true;
        
        /// <summary>
        /// Assigning a List copies the reference, so this holds the same list instance as the
        /// source layer's playFrames, and later changes made to those frames, such as remote paths
        /// set during upload, show up here too.
        /// </summary>
        public List<AutoPlayFrame> autoPlayFrames;

        public override void Process(GameObject gameObject)
        {
            var autoPlayLayer = gameObject.TryGetOrAddComponent<AutoPlayLayer>();
            if (autoPlayLayer)
            {
                Solve(autoPlayLayer);
            }
        }

        public override async UniTask DynamicProcess(AuthorResourceServiceManager resourceServiceManager, GameObject gameObject)
        {
            var autoPlayLayer = gameObject.GetComponent<AutoPlayLayer>();
            await DynamicSolve(autoPlayLayer, resourceServiceManager);
        }

        /// <summary>
        /// Only frames flagged isPublish are resolved, and each lookup is awaited before the next
        /// frame. When BearerAccessUserToken is null or empty, the app resource lookup is used,
        /// otherwise the user resource lookup; the returned uri becomes the frame's thumbnail URI.
        /// </summary>
        private async UniTask DynamicSolve(AutoPlayLayer autoPlayLaer, AuthorResourceServiceManager resourceServiceManager)
        {
            foreach (var frame in autoPlayLaer.playFrames)
            {
                if (frame.isPublish)
                {
                    ResourceDownloadInfo downloadInfo = null;
                    if (string.IsNullOrEmpty(resourceServiceManager.BearerAccessUserToken))
                    {
                        downloadInfo = await resourceServiceManager.GetAppResourceDownloadInfo(frame.thumbNailPath);
                    }
                    else
                    {
                        downloadInfo = await resourceServiceManager.GetUserResourceDownloadInfo(frame.thumbNailPath);
                    }
                    frame.SetThumbnailUri(downloadInfo.uri);
                }
            }
        }

        internal AutoPlayLayerComponent Build(AutoPlayLayer autoPlayLayer)
        {
            base.Build(autoPlayLayer);
            
            autoPlayFrames = autoPlayLayer.playFrames;

            return this;
        }
        
        /// <summary>
        /// Takes the upload path only when the layer requests publishing, and otherwise behaves
        /// like the synchronous Build. In both cases the same instance is returned.
        /// </summary>
        internal async UniTask<AutoPlayLayerComponent> Build(AutoPlayLayer autoPlayLayer, AuthorResourceServiceManager serviceManager)
        {
            if (autoPlayLayer.isRequestPublish)
            {
                await BuildAsync(autoPlayLayer, serviceManager);
            }
            else
            {
                Build(autoPlayLayer);
            }
            return this;
        }

        private async UniTask BuildAsync(AutoPlayLayer autoPlayLayer, AuthorResourceServiceManager serviceManager)
        {
            // Build runs first, so base state and autoPlayFrames are set even when there are no
            // frames; a null or empty frame list then ends the method with nothing uploaded.
            Build(autoPlayLayer);
            if (autoPlayLayer.playFrames == null)
            {
                return;
            }
            if (autoPlayLayer.playFrames.Count <= 0)
            {
                return;
            }

            if (autoPlayLayer.isRequestPublish)
            {
                foreach (var frame in autoPlayLayer.playFrames)
                {
                    // Frames already published are skipped, so only frames whose thumbnail is
                    // still a local file path are uploaded; the path is wrapped in a FileInfo and
                    // the upload's progress callback does nothing.
                    if (!frame.isPublish)
                    {
                        var info = new System.IO.FileInfo(frame.thumbNailPath);
                        var response = await serviceManager.UploadSpacePlusResource(info, progress => 
                        {
                        });

                        // Stores the uploaded resource's URI as the frame's remote thumbnail path.
                        frame.SetThumbnailRemotePath(response.resourceUri);
                    }
                }
            }
            
            autoPlayFrames = autoPlayLayer.playFrames;
        }

        internal void Solve(AutoPlayLayer autoPlayLayer)
        {
            base.Solve(autoPlayLayer);
            
            // The layer's GameObject is activated before it receives the frames.
            autoPlayLayer.gameObject.SetActive(true);
            autoPlayLayer.SetAutoPlayFrames(autoPlayFrames);
        }
    }
}
