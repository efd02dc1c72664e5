/*
 * Records a RectMask2D's padding and softness so they can be rebuilt later. Build copies them from
 * a live mask after the base records its instance ID, and Solve writes them back after the base
 * keeps the mask as refObject. Process fetches the mask with TryGetOrAddComponent and solves only
 * when it gets a live one.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class RectMask2DComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.RectMask2D;

        public Vector4    padding;
        public Vector2Int softness;
 
        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<RectMask2D>();
            if (component)
            {
                Solve(component);
            }
        }
        internal RectMask2DComponent Build(RectMask2D rectMask2D)
        {
            base.Build(rectMask2D);

            padding         = rectMask2D.padding;
            softness        = rectMask2D.softness;            

            return this;
        }
        internal void Solve(RectMask2D rectMask2D)
        {
            base.Solve(rectMask2D);

            rectMask2D.padding     = padding;
            rectMask2D.softness    = softness;
        }
    }
}
