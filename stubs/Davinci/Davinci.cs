// Stand-in for Davinci (image downloader for Unity UI): loads a picture from a URL or a file into an Image or a sprite callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Davinci
{
    private static readonly HttpClient http = new HttpClient();

    private string url;
    private float fadeTime = 1f;
    private bool cached = true;
    private bool enableLog;
    private Dictionary<string, string> headers;
    private Image targetImage;
    private Action<Sprite> spriteTarget;
    private GameObject spriteOwner;
    private Action onLoaded;

    private static string CacheFolder => Path.Combine(Application.persistentDataPath, "davinci");

    public static Davinci get()
    {
        return new Davinci();
    }

    public static void ClearAllCachedFiles()
    {
        if (Directory.Exists(CacheFolder))
            Directory.Delete(CacheFolder, true);
    }

    public Davinci load(string url)
    {
        this.url = url;
        return this;
    }

    // Kept for the callers; the fade itself is rendering and is not played.
    public Davinci setFadeTime(float fadeTime)
    {
        this.fadeTime = fadeTime;
        return this;
    }

    public Davinci setCached(bool cached)
    {
        this.cached = cached;
        return this;
    }

    public Davinci setEnableLog(bool enableLog)
    {
        this.enableLog = enableLog;
        return this;
    }

    public Davinci SetHeaders(Dictionary<string, string> headers)
    {
        this.headers = headers;
        return this;
    }

    public Davinci into(Image image)
    {
        targetImage = image;
        return this;
    }

    // The sprite goes to the callback only while owner is alive.
    public Davinci into(Action<Sprite> target, GameObject owner)
    {
        spriteTarget = target;
        spriteOwner = owner;
        return this;
    }

    public Davinci withLoadedAction(Action action)
    {
        onLoaded = action;
        return this;
    }

    // Reads the bytes off the main thread (web download with the headers, or a local file), then
    // makes the texture and sprite and hands them over on the main thread.
    public void start()
    {
        if (string.IsNullOrEmpty(url) || (ReferenceEquals(targetImage, null) && spriteTarget == null))
        {
            Debug.LogError("[Davinci] Set both an url with load() and a target with into() before start().");
            return;
        }
        var context = Host.Context;
        bool web = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        string cacheFile = web && cached ? Path.Combine(CacheFolder, Hash(url)) : null;
        if (enableLog)
            Debug.Log("[Davinci] Loading " + url);
        Task.Run(() => web ? Download(cacheFile) : Task.FromResult(File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url)))
            .ContinueWith(task => context.Post(_ => Apply(task), null), TaskScheduler.Default);
    }

    private async Task<byte[]> Download(string cacheFile)
    {
        if (cacheFile != null && File.Exists(cacheFile))
            return File.ReadAllBytes(cacheFile);
        using (var request = new HttpRequestMessage(HttpMethod.Get, url))
        {
            if (headers != null)
            {
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            using (var response = await http.SendAsync(request).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    throw new Exception("HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (cacheFile != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                    File.WriteAllBytes(cacheFile, bytes);
                }
                return bytes;
            }
        }
    }

    private void Apply(Task<byte[]> task)
    {
        if (task.IsFaulted)
        {
            Debug.LogError("[Davinci] Error while loading " + url + ": " + task.Exception.GetBaseException().Message);
            return;
        }
        var texture = new Texture2D(2, 2);
        if (!texture.LoadImage(task.Result))
        {
            Debug.LogError("[Davinci] " + url + " is not a readable image.");
            return;
        }
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (!ReferenceEquals(targetImage, null))
        {
            if (targetImage == null)
            {
                Debug.LogError("[Davinci] The target Image was destroyed before " + url + " loaded.");
                return;
            }
            targetImage.sprite = sprite;
        }
        if (spriteTarget != null)
        {
            if (spriteOwner == null)
                return;
            spriteTarget(sprite);
        }
        if (enableLog)
            Debug.Log("[Davinci] Loaded " + url);
        onLoaded?.Invoke();
    }

    private static string Hash(string text)
    {
        using (var md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }
    }
}
