/// <summary>
/// Tracker kinds for transforms, styles, media, text and animation; Transform is 0.
/// </summary>
public enum TrackerType
{
    Transform,
    RectTransform,
    Style,
    Style3D,
    VideoURL,
    Image,
    Text,
    Animation
}
