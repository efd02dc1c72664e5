/*
 * Bit values 1, 2 and 4 let states combine with bitwise OR, and None is 0.
 */
namespace ContentStudio
{
    public enum ScreenInputState
    {
        None = 0,
        Press = 1 << 0,
        Drag = 1 << 1,
        Select = 1 << 2,
    }
}
