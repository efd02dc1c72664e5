/*
 * Saves a PNG snapshot of a render texture when a button is pressed. Start tints the camera
 * background and wires the button. The handler copies the render texture into a new Texture2D
 * through CreateTexture2D, encodes it and waits for the end of the frame. SavedFile then writes it
 * under the app's persistent data folder.
 */
using System;
using Cysharp.Threading.Tasks;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class StudioResourceCaptureView : MonoBehaviour
{
    [SerializeField]
    private Button captureButton;
    
    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private RenderTexture rt;

    [SerializeField]
    private RawImage captureTargetImage;

    [SerializeField]
    private string fileName;

    [SerializeField]
    private Color bgColor;
    
    private void Start()
    {
        mainCamera.backgroundColor = bgColor;
        captureButton.onClick.AddListener(async () =>
        {
            Texture2D tex = await CreateTexture2D(rt);
            var pngData = tex.EncodeToPNG();
            await UniTask.WaitForEndOfFrame(this);
            SavedFile(fileName, pngData);
        });
    }

    async UniTask<Texture2D> CreateTexture2D(RenderTexture rt)
    {
        var tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false, true);
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        await UniTask.WaitForEndOfFrame(this);
        return tex;
    }

    void SavedFile(string fileName, byte[] data)
    {
        // An empty fileName falls back to Thumbnail, so the output becomes
        // <persistentDataPath>/Thumbnail/Thumbnail.png, and each capture with the same name
        // overwrites the previous file.
        var file = !string.IsNullOrEmpty(fileName) ? fileName : "Thumbnail";
        var ext = ".png";
        var path = Application.persistentDataPath + "/Thumbnail/";
        
        // 디렉토리가 없으면 생성
        Debug.Log(path);
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        System.IO.File.WriteAllBytes(path + file + ext, data);
    }
}
