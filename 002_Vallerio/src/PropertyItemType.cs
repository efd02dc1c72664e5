/// <summary>
/// Kinds of property row; Color is pinned to 9, leaving 7 and 8 unused, so Transparency is 10 and
/// TextAlign is 24.
/// </summary>
public enum PropertyItemType
{
    Default,
    Position,
    Rotation,
    Scale,
    RectPosition,
    RectRotation,
    RectSize,
    Color = 9,
    Transparency,
    Blank,
    AnimType,
    AnimName,
    AnimEaseType,
    AnimDuration,
    AnimLoop,
    AnimDelay,
    AnimDirection,
    VideoURL,
    ImageURL,
    TextContent,
    TextFontType,
    TextColor,
    TextAlign,
}
