/*
 * Captures and restores a UI AspectRatioFitter's mode and ratio. Build copies them, together with
 * the enabled flag handled by BehaviourComponent, out of a live fitter, and Solve writes them
 * back. Process first gets or adds the fitter on the GameObject, so applying to an object without
 * one creates it before Solve runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AspectRatioFitterComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.AspectRatioFitter;
        public AspectRatioFitter.AspectMode aspectMode;
        public float aspectRatio;
        
        public override void Process(GameObject gameObject)
        {
            var aspectRatioFitter = gameObject.TryGetOrAddComponent<AspectRatioFitter>();
            if (aspectRatioFitter)
            {
                Solve(aspectRatioFitter);
            }
        }
        
        internal AspectRatioFitterComponent Build(AspectRatioFitter aspectRatioFitter)
        {
            base.Build(aspectRatioFitter);
            
            aspectMode = aspectRatioFitter.aspectMode;
            aspectRatio = aspectRatioFitter.aspectRatio;
            return this;
        }
        
        internal void Solve(AspectRatioFitter aspectRatioFitter)
        {
            base.Solve(aspectRatioFitter);

            aspectRatioFitter.aspectMode = aspectMode;
            aspectRatioFitter.aspectRatio = aspectRatio;
        }
    }
}
