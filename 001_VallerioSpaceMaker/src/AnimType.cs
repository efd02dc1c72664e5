/*
 * Enums choosing animation direction, easing and animated transform property; AnimType values
 * carry Description attribute labels.
 */
using System.ComponentModel;

public enum AnimDirection
{
    Forward,
    Backward,
    Both
}

public enum AnimEaseType
{
    Linear,
    EaseIn,
    EaseOut,
    EaseInOut
}

public enum AnimType
{
    [Description("Floating")]
    Position,
    [Description("Spinning")]
    Rotation,
    [Description("Swell_shrink")]
    Scale
}
