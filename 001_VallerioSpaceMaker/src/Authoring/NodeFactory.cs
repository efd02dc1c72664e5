/*
 * Builds export Node objects. The static constructor collects every type that
 * GetInstantiableImplementors returns for Node across the loaded assemblies into an XmlAttributes
 * set, mapping each type to an XML element named after the type. This lets an XmlSerializer handle
 * the concrete node classes. CreateAsset maps the helper's AssetType to a concrete node. Any
 * unmapped type falls back to CreateNode, which picks a RectTransform or plain Transform node from
 * the GameObject.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public static class NodeFactory
    {
        /// <summary>
        /// Built once, when the class is first used, so it only covers the assemblies already
        /// loaded at that moment.
        /// </summary>
        public static XmlAttributes Attrs { get; }

        static NodeFactory()
        {
            Attrs = new XmlAttributes();
            foreach (var type in typeof(Node).GetInstantiableImplementors(AppDomain.CurrentDomain.GetAssemblies()))
            {
                // The element name is the short type name, so a TextNode is written as <TextNode>.
                Attrs.XmlElements.Add(new XmlElementAttribute()
                {
                    ElementName = type.Name, Type = type
                });
            }
        }
        
        public static Node CreateAsset(GameObject gameObject, ExportHelper helper)
        {
            // Asset2DText maps to TextNode, the same as Text, so the two produce identical nodes.
            return helper.AssetType switch
            {
                AssetType.RootScene => new RootSceneNode(),
                AssetType.GroupScene => new GroupSceneNode(),
                AssetType.Scene => new SceneNode(),
                AssetType.Text => new TextNode(),
                AssetType.Number => new NumberNode(),
                AssetType.Anchor => new AnchorNode(),
                AssetType.Button1 => new Button1Node(),
                AssetType.Button2 => new Button2Node(),
                AssetType.Triangle => new TriangleNode(),
                AssetType.Oval => new OvalNode(),
                AssetType.Square => new SquareNode(),
                AssetType.Parallelogram => new ParallelogramNode(),
                AssetType.Trapezoid => new TrapezoidNode(),
                AssetType.ThickArrows => new ThickArrowsNode(),
                AssetType.LineArrow => new LineArrowNode(),
                AssetType.CurvedLineArrow => new CurvedLineArrowNode(),
                AssetType.CautionSymbol => new CautionSymbolNode(),
                AssetType.CheckSymbol => new CheckSymbolNode(),
                AssetType.ElectricHazardSymbol => new ElectricHazardSymbolNode(),
                AssetType.ProhibitSymbol => new ProhibitSymbolNode(),
                AssetType.Image => new ImageNode(),
                AssetType.RawImage => new RawImageNode(),
                AssetType.CheckSheet => new CheckSheetNode(),
                AssetType.InteriorFrame => new InteriorFrameNode(),
                AssetType.IconArrow => new IconArrowNode(),
                AssetType.IconUI => new IconUINode(),
                AssetType.Asset2DText => new TextNode(),
                _ => CreateNode(gameObject)
            };
        }

        /// <summary>
        /// GameObjects carrying a RectTransform get a RectTransformNode; all others get a
        /// TransformNode.
        /// </summary>
        public static Node CreateNode(GameObject gameObject)
        {
            return gameObject.GetComponent<UnityEngine.RectTransform>() != null ? new RectTransformNode() : new TransformNode();
        }
    }
}
