/*
 * Saves a TargetImage's scales, view size delta, target information and scene content, and
 * restores them. Build calls MeasureViewScale before reading those values. Solve writes the values
 * back, marks the image as needing adjustment, and then updates its target information. Because
 * NeedToBinding is true, PostBind later runs Bind, which applies the view pose only when the
 * document is in import mode.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TargetImageComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.TargetImage;
        public override bool NeedToBinding { get; } = true;
        
        public Vector2 TargetScale;
        public Vector2 TargetViewScale;
        public Vector2 TargetViewSizeDelta;
        public TargetImageInformation TargetImageInfomation;
        public string TargetImageContent;

        public override void Process(GameObject gameObject)
        {
            var targetImage = gameObject.TryGetOrAddComponent<TargetImage>();
            if (targetImage)
            {
                Solve(targetImage);
            }
        }
        
        public override bool PostBind(BindingType type)
        {
            var targetImage = refNode.RefGameObject.GetComponent<TargetImage>();
            if (targetImage)
            {
                return Bind(targetImage, type);
            }

            return false;
        }
        
        internal TargetImageComponent Build(TargetImage targetImage)
        {
            base.Build(targetImage);
            
            // Runs before TargetViewScale and TargetViewSizeDelta are read below.
            targetImage.MeasureViewScale();
            
            TargetScale = targetImage.TargetScale;
            TargetViewScale = targetImage.TargetViewScale;
            TargetViewSizeDelta = targetImage.TargetViewSizeDelta;
            TargetImageInfomation = targetImage.TargetInfo;
            TargetImageContent = targetImage.SceneContent;
            
            return this;
        }

        internal void Solve(TargetImage targetImage)
        {
            base.Solve(targetImage);
            
            targetImage.TargetScale       = TargetScale;
            targetImage.TargetViewScale   = TargetViewScale;
            targetImage.TargetViewSizeDelta = TargetViewSizeDelta;
            targetImage.SceneContent = TargetImageContent;
            
            // Flagged before the target information is updated on the next call.
            targetImage.NeedToAdjust = true;
            
            targetImage.UpdateTargetImageInfomation(TargetImageInfomation);
        }
        
        /// <summary>
        /// Returns true in every case, so binding never fails here once a TargetImage is found; the
        /// binding type argument is not consulted.
        /// </summary>
        private bool Bind(TargetImage targetImage, BindingType c)
        {
            // ApplyViewPose runs only in Import mode; in any other mode Bind changes nothing.
            if (refDocument.Mode == ExecuteMode.Import)
            {
                targetImage.ApplyViewPose();
            }

            return true;
        }
    }
}
