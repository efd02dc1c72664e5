/*
 * Lists the transition modes auto-play can use when moving between frames.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker.Authoring
{
    public enum AutoPlayFrameTransitionMode
    {
        WalkThrough,
        SlideShow,
        MoveInstant,
        MoveAnimation,
        Keep,
        Initialize
    }
}
