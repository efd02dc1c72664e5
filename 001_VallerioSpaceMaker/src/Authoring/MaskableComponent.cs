/*
 * Abstract base that records the shared MaskableGraphic state for the concrete graphic components:
 * color, raycast target and padding, the maskable flag, and the material.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class MaskableComponent : BehaviourComponent
    {
        public Color        color;
        public bool         raycastTarget;
        public Vector4      raycastPadding;
        public bool         maskable;
        public string       materialUrl;

        internal MaskableComponent Build(MaskableGraphic graphics)
        {
            base.Build(graphics);

            color               = graphics.color;
            raycastTarget       = graphics.raycastTarget;
            raycastPadding      = graphics.raycastPadding;
            maskable            = graphics.maskable;            

            // The material is stored as a URL string produced by the AuthoringFactorySO singleton
            // rather than as the object itself.
            materialUrl         = ScriptableSingleton<AuthoringFactorySO>.Instance.GenMaterialUrl(graphics.material);

            return this;
        }
        internal void Solve(MaskableGraphic graphics)
        {
            base.Solve(graphics);

            graphics.color          = color;
            graphics.raycastTarget  = raycastTarget;
            graphics.raycastPadding = raycastPadding;
            graphics.maskable       = maskable;            

            // A null or empty materialUrl leaves the graphic's current material in place instead
            // of looking one up.
            if (!string.IsNullOrEmpty(materialUrl))
            {
                graphics.material   = ScriptableSingleton<AuthoringFactorySO>.Instance.FindMaterial(materialUrl);
            }
        }
    }
}
