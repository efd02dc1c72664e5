/*
 * Lets the user pick an image or mp4 file, copies it into a "Create" folder under persistent data,
 * and returns the saved path through an awaitable; it can also load a saved image as a sprite.
 * Each open call replaces the shared pending task and allowed extensions, subscribes the
 * completion handler, and starts the browser. The handler checks the data and extension, writes
 * the bytes, then completes or fails that task. Calls should not overlap, because a second call
 * replaces the task the first one awaits.
 */
using System;
using System.IO;
using System.Linq;
using Crosstales.FB;
using VallerioUtils;
using ExifLib;
using UnityEngine;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

public class WebFileBrowserHelper : Singleton<WebFileBrowserHelper>
{
    public FileBrowser WebFileBrowser => Crosstales.Common.Util.Singleton<FileBrowser>.Instance;
    
    /// <summary>
    /// Replaced on each open call, so it only completes the most recent request.
    /// </summary>
    private TaskCompletionSource<string> filePath = new TaskCompletionSource<string>();
    /// <summary>
    /// Lower-case extensions without dots; the completion handler checks the picked file against
    /// them.
    /// </summary>
    private string[] validExtensions = new string[] { };
    public string lastSelectedExtension = "";

    public async UniTask<string> ImageFileOpen()
    {
        filePath = new TaskCompletionSource<string>();
        
        // Lower-case and dot-free, to match what RemoveDot returns for the lowered file extension.
        var extensions = new string[] { "png", "jpeg", "jpg" };
        validExtensions = extensions;
        OnFileBrowserEnable();
        WebFileBrowser.OpenFilesAsync(false, extensions);

        return await filePath.Task;
    }

    public async UniTask<string> VideoFileOpen()
    {
        filePath = new TaskCompletionSource<string>();

        var extensions = new string[] { "mp4" };
        validExtensions = extensions;
        OnFileBrowserEnable();
        WebFileBrowser.OpenFilesAsync(false, extensions);

        return await filePath.Task;
    }

    private void OnFileBrowserEnable()
    {
        WebFileBrowser.OnOpenFilesComplete += OnOpenFilesComplete;
    }

    private void OnFileBrowserDisable()
    {
        WebFileBrowser.OnOpenFilesComplete -= OnOpenFilesComplete;
    }

    /// <summary>
    /// Fails the task on missing data, a disallowed extension or no selection; the handler is
    /// unsubscribed only when it succeeds.
    /// </summary>
    private void OnOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        var fileData = WebFileBrowser.CurrentOpenSingleFileData;
        var size = fileData == null ? "0" : Crosstales.Common.Util.BaseHelper.FormatBytesToHRF(fileData.Length, true);

        Debug.Log($"OnOpenFilesComplete: {selected} - '{singleFile}' - {size}");
        if (fileData == null)
        {
            filePath.TrySetException(new Exception("File data is null"));
            return;
        }

        var singleExtension = Path.GetExtension(singleFile).ToLower();
        if (!validExtensions.Contains(RemoveDot(singleExtension)))
        {
            filePath.TrySetException(new Exception("Invalid file Extention"));
            return;
        }

        var InversePinnedFilePath = Application.persistentDataPath + "/Create/";
        Debug.Log(InversePinnedFilePath);

        if (!Directory.Exists(InversePinnedFilePath))
        {
            Directory.CreateDirectory(InversePinnedFilePath);
        }

        var baseFileName = Path.GetFileNameWithoutExtension(singleFile);
        Debug.Log(baseFileName);
        // Keeps the original name and extension, so choosing a file with the same name again
        // overwrites the earlier copy.
        var savedFilePath = Path.Combine(InversePinnedFilePath, baseFileName + singleExtension);
        File.WriteAllBytes(savedFilePath, fileData);

        if (selected)
        {
            Debug.Log(savedFilePath);
            OnFileBrowserDisable();
            lastSelectedExtension = RemoveDot(Path.GetExtension(singleFile).ToLower());
            filePath.TrySetResult(savedFilePath);
        }
        else
        {
            filePath.TrySetException(new Exception("Deselect the file"));
        }

    }

    /// <summary>
    /// Uses decimal megabytes truncated to two places, e.g. 1,234,567 bytes gives 1.234567, then
    /// 123, then 1.23.
    /// </summary>
    private double ConvertSimpleMB(int length)
    {
        double result = Math.Abs(length) * 0.001 * 0.001;
        result = Math.Truncate(result * 100) * 0.01;
        return result;
    }

    public Sprite LoadImageFromPath(string path)
    {
        var texture = LoadTextureFromPath(path);
        // Rotates the texture according to the JPEG EXIF orientation, so photos appear upright.
        texture = ExifApplicator.ApplyExifRotation(texture, ExifReader.GetJpegInfoFromExif(path).Orientation);

        Rect rect = new Rect(0, 0, texture.width, texture.height);
        return Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
    }

    private Texture2D LoadTextureFromPath(string path)
    {
        var webData = File.ReadAllBytes(path);

        if (webData == null)
        {
            return null;
        }

        // LoadImage resizes the 2x2 placeholder to the decoded image size.
        var tex = new Texture2D(2, 2);
        tex.LoadImage(webData);
        return tex;
    }

    private Texture2D LoadTexture(byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        var tex = new Texture2D(2, 2);
        tex.LoadImage(data);
        return tex;
    }

    /// <summary>
    /// Returns the text after the last dot, e.g. ".png" gives "png" and "a.tar.gz" gives "gz";
    /// input without a dot is returned unchanged.
    /// </summary>
    public static string RemoveDot(string fileName)
    {
        var lastOcc = fileName.LastIndexOf(".");
        if (lastOcc == -1)
            return fileName;
        lastOcc += 1;

        return fileName.Substring(lastOcc, fileName.Length - lastOcc);
    }
}
