/*
 * Rect-based asset node that reports its asset type as Triangle.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TriangleNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Triangle;
    }
}
