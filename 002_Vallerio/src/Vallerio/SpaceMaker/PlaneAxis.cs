/*
 * NONE at 0, or one of the planes YZ, XZ and XY.
 */
namespace Vallerio.SpaceMaker
{
    public enum PlaneAxis
    {
        NONE,
        YZ,
        XZ,
        XY
    }
}
