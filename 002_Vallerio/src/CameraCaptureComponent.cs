/*
 * Captures the rendered screen as PNG bytes. CaptureScreen only raises a flag. The next
 * endCameraRendering callback clears the flag and reads the frame, so one request yields one
 * capture, from whichever camera finishes first. OnEnable and OnDisable add and remove the
 * pipeline hook.
 */
using VallerioUtils;
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// universal render Pipeline의 기능을 사용. render pipeline의 변경에 따라 기능에 문제가 생길 경우 문제가 될수도 있다.
/// </summary>
public class CameraCaptureComponent : InSceneUniqueBehaviour
{
    private bool willTakeScreenCapture;
    public System.Action<byte[]> OnCaptureScrrenTexture;

    public static CameraCaptureComponent Instance(GameObject go)
    {
        return InSceneUniqueBehaviour.Instance<CameraCaptureComponent>(go);
    }

    protected override void OnEnable()
    {
        RenderPipelineManager.endCameraRendering += EndCarmeraRendering;
    }

    protected void OnDisable()
    {
        RenderPipelineManager.endCameraRendering -= EndCarmeraRendering;
    }

    private void EndCarmeraRendering(ScriptableRenderContext context, Camera camera)
    {
        if (willTakeScreenCapture)
        {
            // The flag is cleared before capturing, so later cameras in the same frame do not
            // capture again.
            willTakeScreenCapture = false;
            OnCaptureScreen();
        }
    }

    public void CaptureScreen()
    {
        willTakeScreenCapture = true;
    }

    private void OnCaptureScreen()
    {
        var screenWidth = Screen.width; // 사용할 너비
        var screenHeight = Screen.height; // 사용할 높이
        // The capture size equals the screen size, so both offsets come out as 0 and the whole
        // frame is read.
        int offsetX = (Screen.width - screenWidth) / 2;
        int offsetY = (Screen.height - screenHeight) / 2;

        // RGB24 drops alpha, and the false argument skips mipmaps.
        var texture = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(offsetX, offsetY, screenWidth, screenHeight), 0, 0);
        texture.Apply();

        var bytes = texture.EncodeToPNG();
        OnCaptureScrrenTexture?.Invoke(bytes);

        // Subscribers receive only the encoded bytes, so the texture can be freed right after the
        // invoke.
        Destroy(texture);
    }
}
