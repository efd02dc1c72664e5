using ExifLib;
using UnityEngine;

/// <summary>
/// Turns a photo's texture upright from its EXIF orientation.
/// </summary>
public static class ExifApplicator
{
    /// <summary>
    /// A new texture with the pixels rotated or mirrored as the orientation (1..8) says; Undefined
    /// and TopLeft give the texture back as it is. LeftTop..LeftBottom swap width and height.
    /// </summary>
    public static Texture2D ApplyExifRotation(Texture2D texture, ExifOrientation orientation)
    {
        if (orientation <= ExifOrientation.TopLeft)
        {
            return texture;
        }

        int w = texture.width, h = texture.height;
        bool swap = orientation >= ExifOrientation.LeftTop;
        int dw = swap ? h : w, dh = swap ? w : h;
        var source = texture.GetPixels32();
        var result = new Color32[source.Length];

        // x, y and X, Y count from the top-left corner; Unity keeps rows from the bottom.
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                int X, Y;
                switch (orientation)
                {
                    case ExifOrientation.TopRight: X = w - 1 - x; Y = y; break;
                    case ExifOrientation.BottomRight: X = w - 1 - x; Y = h - 1 - y; break;
                    case ExifOrientation.BottomLeft: X = x; Y = h - 1 - y; break;
                    case ExifOrientation.LeftTop: X = y; Y = x; break;
                    case ExifOrientation.RightTop: X = h - 1 - y; Y = x; break;
                    case ExifOrientation.RightBottom: X = h - 1 - y; Y = w - 1 - x; break;
                    default: X = y; Y = w - 1 - x; break;
                }
                result[(dh - 1 - Y) * dw + X] = source[(h - 1 - y) * w + x];
            }
        }

        var upright = new Texture2D(dw, dh, texture.format, false);
        upright.SetPixels32(result);
        upright.Apply();
        return upright;
    }
}
