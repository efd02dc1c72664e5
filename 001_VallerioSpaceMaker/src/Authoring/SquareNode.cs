/*
 * Rect-based asset node that reports its asset type as Square.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SquareNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Square;
    }
}
