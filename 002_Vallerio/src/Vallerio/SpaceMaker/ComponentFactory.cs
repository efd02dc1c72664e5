using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public class ComponentFactory
    {
        /// <summary>
        /// Rebuilds a component after a status change. Any type other than SelectedObjectComponent
        /// and GizmoComponent throws.
        /// </summary>
        public static BaseComponent CloneToStatusChanged(BaseComponent baseComponent, InteractionEnv interactionEnv)
        {
            return baseComponent switch
            {
                SelectedObjectComponent com => SelectedObjectComponent.CloneToStatusChanged(com),
                GizmoComponent com => new GizmoComponent(com),

                _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(baseComponent)
            };
        }

        /// <summary>
        /// Hits on layer 0 produce an object component and hits on the gizmo layer a gizmo component.
        /// Every other layer returns null, and callers pass that null on, which clears hover or
        /// selection.
        /// </summary>
        public static BaseComponent Create(ref RaycastHit hit, Camera mainCamera, InteractionEnv screenInputContainer, PointerEventData eventData)
        {
            int layer = hit.collider.gameObject.layer;

            return layer switch
            {
                0 => SelectedObjectComponent.Create(ref hit, mainCamera, eventData),
                (int)Layers.Layer_06 => new GizmoComponent(ref hit, mainCamera, screenInputContainer),
                _ => null
            };
        }
    }
}
