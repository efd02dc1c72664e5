/*
 * Holds the shared interaction state as observable events: the selected component, the hovered
 * component and the gizmo type, which starts as Select.
 */
using ContentStudio;
using VallerioUtils;
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class InteractionEnv : Injector
    {
        public Event<BaseComponent> SelectedComponent = new();
        public Event<BaseComponent> HoverComponent = new();
        public Event<GizmoType> CurrentGizmoType = new(GizmoType.Select);

        protected InteractionEnv()
        {
        }
    }
}
