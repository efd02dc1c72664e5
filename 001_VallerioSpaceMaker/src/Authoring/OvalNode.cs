/*
 * Rect-based asset node that reports its asset type as Oval.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class OvalNode : RectAssetNode
    {
        public override AssetType AssetType { get; } = AssetType.Oval;
    }
}
