/*
 * Mirrors a Unity Canvas as a serializable record: Build copies the render mode, sorting layer,
 * sorting order and additional shader channels from a live Canvas, and Solve writes them back onto
 * one. Process gets the Canvas through TryGetOrAddComponent and runs Solve only when that yields a
 * live object.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CanvasComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Canvas;

        public RenderMode                               renderMode;
        public int                                      sortingLayerID;
        public int                                      sortingOrder;        
        public AdditionalCanvasShaderChannels           additionalShaderChannels;
        
        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<Canvas>();
            if (component)
            {
                Solve(component);
            }
        }
        internal CanvasComponent Build(Canvas canvas)
        {
            base.Build(canvas);

            renderMode                  = canvas.renderMode;
            sortingLayerID              = canvas.sortingLayerID;
            sortingOrder                = canvas.sortingOrder;            
            additionalShaderChannels    = canvas.additionalShaderChannels;

            return this;
        }
        internal void Solve(Canvas canvas)
        {
            base.Solve(canvas);
            
            canvas.renderMode                   = renderMode;
            canvas.sortingLayerID               = sortingLayerID;
            canvas.sortingOrder                 = sortingOrder;            
            canvas.additionalShaderChannels     = additionalShaderChannels;

            // The world camera is not stored in the record. It comes from the AuthoringFactorySO
            // singleton when that has one set, otherwise from Camera.main, which is null when no
            // enabled camera is tagged MainCamera.
            if (ScriptableSingleton<AuthoringFactorySO>.Instance.worldCamera)
            {
                canvas.worldCamera = ScriptableSingleton<AuthoringFactorySO>.Instance.worldCamera;
            }
            else
            {
                canvas.worldCamera = Camera.main;
            }
        }
    }
}
