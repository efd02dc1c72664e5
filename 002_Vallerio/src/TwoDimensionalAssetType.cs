/// <summary>
/// 2D asset types: Square, Triangle, Image and RawImage; Square is 0.
/// </summary>
public enum TwoDimensionalAssetType
{
    Square,
    Triangle,
    Image,
    RawImage,
}
