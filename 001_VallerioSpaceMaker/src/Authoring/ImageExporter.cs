/*
 * Drives one UI Image from a chosen source and records where the image came from. Solve stores the
 * path and dispatches on currentType: Assets looks the sprite up through AuthoringFactorySO,
 * LocalPath loads the file, and RemotePath loads nothing. LoadLocalImage and LoadRemoteImage set
 * the type themselves and fetch the image through Davinci with caching and fading off, filling
 * imageSize from the texture once the load completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ImageExporter : MonoBehaviour
    {
        private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        [SerializeField] private Image targetImage;

        [field: SerializeField] [field: DisplayWithoutEdit] public string imagePath { get; private set; }

        [SerializeField] private ImageExporter.Type currentType = Type.Assets;
        /// <summary>
        /// Stays null until an asynchronous load finishes; Assets lookups never set it.
        /// </summary>
        public Vector2? imageSize = null;
        public string remotePath { get; private set; }
        
        public bool isRequestUpload = false;
        
        public enum Type
        {
            Assets,
            LocalPath,
            
            RemotePath
        }

        /// <summary>
        /// Casts without a range check, so a value outside the enum matches no case in Solve and
        /// nothing is loaded.
        /// </summary>
        public int CurrentType
        {
            get => (int)currentType;
            set => currentType=(Type)value;
        }

        public Image ImageObject => targetImage;

        public void SetTargetImage(Image image)
        {
            this.targetImage = image;
        }

        public void SetRequestUpload(bool isRequestUpload)
        {
            this.isRequestUpload = isRequestUpload;
        }
        
        public void Solve(string imagePath)
        {   
            this.imagePath = imagePath;
            
            switch (currentType)
            {
                case Type.Assets:
                    // An empty path, or one that fails IsAssetSchema, leaves the current sprite in
                    // place.
                    if (!string.IsNullOrEmpty(this.imagePath) && AuthoringFactorySO.IsAssetSchema(imagePath))
                    {
                        targetImage.sprite = AuthoringFactorySO.FindSprite(this.imagePath);
                    }
                    break;
                case Type.LocalPath:
                    LoadLocalImage(imagePath);
                    break;
                
                case Type.RemotePath:
                    break;
            }
        }
        
        public void LoadLocalImage(string imagePath)
        {
            this.imagePath = imagePath;
            currentType = Type.LocalPath;
            
            Davinci.get()
                .load(imagePath)
                .setFadeTime(0f)
                .setCached(false)
                .into(targetImage)
                .withLoadedAction(() =>
                {
                    imageSize = new Vector2(targetImage.mainTexture.width, targetImage.mainTexture.height);
                })
                .start();
        }

        /// <summary>
        /// Records the URL in remotePath, not in imagePath; a null header set is sent as an empty
        /// one.
        /// </summary>
        public void LoadRemoteImage(string imagePath, Dictionary<string, string> header)
        {
            currentType = Type.RemotePath;
            remotePath = imagePath;

            Davinci.get()
                .SetHeaders(header ?? new Dictionary<string, string>())
                .load(imagePath)
                .setFadeTime(0f)
                .setCached(false)
                .into(targetImage)
                .withLoadedAction(() =>
                {
                    imageSize = new Vector2(targetImage.mainTexture.width, targetImage.mainTexture.height);
                })
                .start();
        }
    }
}
