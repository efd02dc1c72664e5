/*
 * Machine kinds Asset, Media, Environment and TextEditing; Asset is 0.
 */
namespace Vallerio.SpaceMaker
{
    public enum MachineType
    {
        Asset,
        Media,
        Environment,
        TextEditing,
    }
}
