/*
 * Chooses whether check sheet text is shown or hidden.
 */
namespace Vallerio.SpaceMaker.Graphics
{
    public enum CheckSheetTextType
    {
        TextVisible,
        TextInvisible
    }
}
