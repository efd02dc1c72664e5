/*
 * Axis parts named Pole, Handle, Torus and Center; Pole is the default value 0.
 */
namespace ContentStudio
{
    public enum AxisPart
    {
        Pole,
        Handle,
        Torus,
        Center,
    }
}
