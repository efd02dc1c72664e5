/*
 * Enumerates what an authored target can be bound to and which Unity UI, media and shape
 * components the authoring system tells apart.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using TMPro;
using Vallerio.SpaceMaker.Graphics;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Flags enum: each value is a single bit so bindings combine with bitwise OR, e.g. Resource |
    /// Component is 1 | 4 = 5.
    /// </summary>
    [System.Flags]
    public enum BindingType
    {
        None = 0,
        Resource = 1 << 0,
        Object = 1 << 1,
        Component = 1 << 2,
        Event = 1 << 3,
        /// <summary>
        /// All sets every non-sign bit, so it contains each defined flag and HasFlag succeeds for
        /// any of them.
        /// </summary>
        All = int.MaxValue
    }
    public enum ComponentType
    {
        None,
        Canvas,
        CanvasScaler,
        GraphicsRaycaster,
        CanvasRenderer,
        AspectRatioFitter,
        ProceduralImage,
        Image,
        Symbol,
        SVGImage,
        RawImage,
        Button,
        TMP_InputField,
        TextMeshProUGUI,
        RectMask2D,
        LayoutElement,
        VideoPlayer,
        AudioSource,
        StreamVideo,
        TargetImage,
        UrlAction,
        MediaStateView,
        CheckSheetItemAction,
        Triangle,
        Oval,
        Square,
        Parallelogram,
        Trapezoid,
        TextureGraphics,
        ThickArrows,
        AnchorDrawer,
        LineArrow,
        CurvedLineArrow,
        PlacedAsset,
        PlacedAssetAnimation
    }
}
