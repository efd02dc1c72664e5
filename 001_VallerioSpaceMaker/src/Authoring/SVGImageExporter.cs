/*
 * Keeps an SVG image reference that can be saved as a string and restored. Solve takes a URL: an
 * asset-schema URL is resolved to a local sprite, and any other URL is loaded remotely, with
 * ApplySprite setting the result when it arrives. Build turns the current state back into a URL
 * string.
 */
using Unity.VectorGraphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SVGImageExporter : MonoBehaviour
    {
        [SerializeField] private SVGImage image;
        [SerializeField] private SVGImage remoteUrlImage;
        [SerializeField] private string imageUrl;
        AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        public string Build()
        {
            if (image)
            {
                imageUrl = "asset://" + image.sprite.name;
            }

            return imageUrl;
        }

        public void Solve(SVGImage img, string url)
        {
            if (AuthoringFactorySO.IsAssetSchema(url))
            {
                image = img;
                remoteUrlImage = null;
                imageUrl = null;
                image.sprite = AuthoringFactorySO.FindSprite(url);
            }
            else
            {
                image = null;
                remoteUrlImage = img;
                imageUrl = url;
                Davinci.get().load(imageUrl).into(ApplySprite, gameObject).start();
            }
        }

        private void ApplySprite(Sprite sprite)
        {
            remoteUrlImage.sprite = sprite;
        }
    }
}
