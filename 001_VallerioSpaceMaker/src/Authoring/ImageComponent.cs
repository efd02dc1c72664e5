/*
 * Serializes a UI Image together with an optional ImageExporter that loads its picture. When an
 * exporter is present, BuildAsync either uploads the exporter's local file and stores the returned
 * resource URI, or copies its current type and path. Process restores the maskable settings and
 * configures the exporter. DynamicProcess, flagged by NeedToDynamicProcess, then fetches download
 * info and starts a remote load, but only for export type 2, the value stored after an upload.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ImageComponent : MaskableComponent
    {
        public override ComponentType ComponentType            { get; } = ComponentType.Image;
        public override bool          NeedToDynamicProcess     { get; } = true;

        public string                             imageURL;
        public int                                exportType;
        public bool                               hasImageExporter;
        public bool                               isRequestUpload;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<Image>();
            if (component)
            {
                Solve(component);
            }
        }

        internal void Solve(Image image)
        {
            base.Solve(image);

            if (hasImageExporter)
            {
                Solve(image, image.gameObject.TryGetOrAddComponent<ImageExporter>());
            }
        }
        /// <summary>
        /// The exporter is configured in this order: type, upload request, target image, and
        /// finally Solve with the stored URL.
        /// </summary>
        private void Solve(Image image, ImageExporter imageImporter)
        {
            imageImporter.CurrentType = exportType;
            imageImporter.SetRequestUpload(isRequestUpload);
            imageImporter.SetTargetImage(image);
            imageImporter.Solve(imageURL);
        }
        public override async UniTask DynamicProcess(AuthorResourceServiceManager resourceServiceManager, GameObject gameObject)
        {
            // Only export type 2, which BuildAsync assigns after an upload, goes on to a remote
            // load.
            if (exportType != 2)
            {
                return;
            }

            var image = gameObject.GetComponent<Image>();
            if (hasImageExporter)
            {
                await DynamicSolve(image.gameObject.TryGetOrAddComponent<ImageExporter>(), resourceServiceManager);
            }
        }
        private async UniTask DynamicSolve(ImageExporter imageImporter, AuthorResourceServiceManager resourceServiceManager)
        {
            ResourceDownloadInfo resource   = null;
            // The app token is the default. A non-empty user token replaces it and switches the
            // lookup to the user resource download info.
            string               token      = resourceServiceManager.BearerAccessAppToken;

            if (string.IsNullOrEmpty(resourceServiceManager.BearerAccessUserToken))
            {
                resource = await resourceServiceManager.GetAppResourceDownloadInfo(imageImporter.imagePath);
            }
            else
            {
                token    = resourceServiceManager.BearerAccessUserToken;
                resource = await resourceServiceManager.GetUserResourceDownloadInfo(imageImporter.imagePath);
            }

            // The chosen token travels as a header named token alongside the download URI.
            var headers = new Dictionary<string, string> { { "token", token } };
            Debug.LogWarning(imageImporter.imagePath);
            imageImporter.LoadRemoteImage(resource.uri, headers);
        }
        internal async UniTask<ImageComponent> BuildAsync(Image image, AuthorResourceServiceManager serviceManager)
        {
            Build(image);

            var exporter = image.GetComponent<ImageExporter>();
            // With no exporter this returns null even though Build has already filled the base
            // fields.
            if (exporter == null)
            {
                return null;
            }

            hasImageExporter       = true;
            isRequestUpload        = exporter.isRequestUpload;

            // An upload replaces the local path with the server's resourceUri and sets type 2 on
            // both the record and the exporter. It also clears isRequestUpload in the record, so
            // Solve later passes false to SetRequestUpload.
            if (exporter.isRequestUpload)
            {
                var info                 = new FileInfo(exporter.imagePath);                
                var response             = await serviceManager.UploadSpacePlusResource(info, progress => { });
                exportType               = 2;                
                exporter.CurrentType     = exportType;                                
                imageURL                 = response.resourceUri;                
                isRequestUpload          = false;
            }
            else
            {
                exportType = exporter.CurrentType;
                imageURL    = exporter.imagePath;
            }

            return this;
        }
    }
}
