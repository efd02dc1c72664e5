/*
 * Captures and reapplies a CanvasScaler's scale mode and its dynamic and reference
 * pixels-per-unit. Build copies the three values from a live scaler after the base records its
 * instance ID, and Solve writes them back after the base keeps the scaler as refObject. Process
 * obtains the scaler with TryGetOrAddComponent and solves only when the result is a live object.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CanvasScalerComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.CanvasScaler;

        public CanvasScaler.ScaleMode uiScaleMode;
        public float                  dynamicPixelsPerUnit;
        public float                  referencePixelsPerUnit;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<UnityEngine.UI.CanvasScaler>();
            if (component)
            {
                Solve(component);
            }
        }
        internal CanvasScalerComponent Build(UnityEngine.UI.CanvasScaler canvasScaler)
        {
            base.Build(canvasScaler);

            uiScaleMode             = canvasScaler.uiScaleMode;
            dynamicPixelsPerUnit    = canvasScaler.dynamicPixelsPerUnit;
            referencePixelsPerUnit  = canvasScaler.referencePixelsPerUnit;

            return this;
        }
        internal void Solve(UnityEngine.UI.CanvasScaler canvasScaler)
        {
            // Only these three settings round-trip; every other scaler property keeps whatever
            // value the target already has.
            base.Solve(canvasScaler);
            
            canvasScaler.uiScaleMode                = uiScaleMode;
            canvasScaler.dynamicPixelsPerUnit       = dynamicPixelsPerUnit;
            canvasScaler.referencePixelsPerUnit     = referencePixelsPerUnit;
        }
    }
}
