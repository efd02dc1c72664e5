/*
 * Declares the kinds of authorable asset, with root and group scenes at negative values, plain
 * scenes at zero and content kinds counting up from one, plus the contract for check sheet items
 * exposing a numeric id and title.
 */
using Vallerio.SpaceMaker.Graphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public enum AssetType
    {
        RootScene = -2,
        GroupScene = -1,
        Scene = 0,
        TargetImage = 1,
        Text,
        Number,
        Anchor,
        Button1,
        Button2,
        Triangle,
        Oval,
        Square,
        Parallelogram,
        Trapezoid,
        ThickArrows,
        LineArrow,
        CurvedLineArrow,
        CautionSymbol,
        CheckSymbol,
        ElectricHazardSymbol,
        ProhibitSymbol,
        Image,
        RawImage,
        CheckSheet,
        InteriorFrame,
        IconArrow,
        IconUI,
        Asset2DText,
        PlacedAsset,
        None,
    }

    public interface ICheckSheetIdentity
    {
        /// <summary>
        /// Id value meaning the item has no identity.
        /// </summary>
        public const long INVALID_ID = -1;
        public long GetIdentity();
        public string GetTitle();
    }
}
