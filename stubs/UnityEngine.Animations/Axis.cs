// Stand-in for UnityEngine.Animations (Unity engine core): the Axis flags.
using System;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis
    {
        None = 0,
        X = 1,
        Y = 2,
        Z = 4
    }
}
