// Stand-in for ExifLib (ExifLib): reads the orientation tag (0x0112) from a JPEG's EXIF block for real; other tags are not read.
using System.IO;

namespace ExifLib
{
    // TIFF orientation values: where row 0 and column 0 of the stored image lie.
    public enum ExifOrientation
    {
        Undefined = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8
    }

    public class JpegInfo
    {
        public ExifOrientation Orientation;
    }

    public static class ExifReader
    {
        // A file that is not a JPEG, or has no EXIF orientation, gives Undefined.
        public static JpegInfo GetJpegInfoFromExif(string path)
        {
            var info = new JpegInfo();
            var data = File.ReadAllBytes(path);
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return info;
            int pos = 2;
            while (pos + 4 <= data.Length && data[pos] == 0xFF)
            {
                int marker = data[pos + 1];
                int length = data[pos + 2] << 8 | data[pos + 3];
                if (marker == 0xDA || marker == 0xD9)
                    break;
                if (marker == 0xE1 && length >= 8 && pos + 2 + length <= data.Length && System.Text.Encoding.ASCII.GetString(data, pos + 4, 4) == "Exif")
                {
                    info.Orientation = ReadOrientation(data, pos + 10, pos + 2 + length);
                    break;
                }
                pos += 2 + length;
            }
            return info;
        }

        // Walks IFD0 of the TIFF block at tiff (byte order "II" or "MM") for the orientation entry.
        static ExifOrientation ReadOrientation(byte[] data, int tiff, int end)
        {
            bool little = data[tiff] == (byte)'I';
            int U16(int at) => little ? data[at] | data[at + 1] << 8 : data[at] << 8 | data[at + 1];
            int U32(int at) => little ? U16(at) | U16(at + 2) << 16 : U16(at) << 16 | U16(at + 2);
            int ifd = tiff + U32(tiff + 4);
            if (ifd + 2 > end)
                return ExifOrientation.Undefined;
            int count = U16(ifd);
            for (int i = 0; i < count && ifd + 2 + i * 12 + 12 <= end; i++)
            {
                int entry = ifd + 2 + i * 12;
                if (U16(entry) == 0x0112)
                {
                    int value = U16(entry + 8);
                    return value >= 1 && value <= 8 ? (ExifOrientation)value : ExifOrientation.Undefined;
                }
            }
            return ExifOrientation.Undefined;
        }
    }
}
