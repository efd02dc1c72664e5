/// <summary>
/// 2D asset groups Figure and Media, with Unknown last at value 2.
/// </summary>
public enum TwoDimensionalAssetGroup
{
    Figure,
    Media,
    Unknown
}
