// Stand-in for UnityEngine.Networking (Unity web requests): texture and asset-bundle downloads; a texture is read from the image bytes (its size), a bundle is not decoded.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture2D;

        public Texture2D texture
        {
            get
            {
                if (texture2D == null && data != null)
                {
                    texture2D = new Texture2D(2, 2);
                    texture2D.LoadImage(data);
                }
                return texture2D;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle => data != null ? new AssetBundle() : null;
        public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
    }
}

namespace UnityEngine
{
    // Bundle data is not decoded: no asset can be loaded from it.
    public sealed class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }

        public T LoadAsset<T>(string name) where T : Object => null;
    }
}
