/*
 * Turns the gizmo-type toggle list into posts of InteractionEnv.CurrentGizmoType and lets other
 * code switch the active toggle by index or by type. PlaneInfo holds the drag-plane data built for
 * a grabbed axis.
 */
using System.Collections.Generic;
using VallerioUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker
{
    public class GizmoControl : InjectorBehaviour
    {
        [SerializeField] private ToggleGroup toggleGroup;
        [DI(scope: DIScope.Inject, component: DIComponent.Gizmo)]
        InteractionEnv InteractionEnv { get; }
        
        [SerializeField] private List<Toggle> toggles = new List<Toggle>();
        private void Start()
        {
            foreach (var toggle in toggles)
            {
                toggle.onValueChanged.AddListener(OnToggleChanged);
            }
        }

        public void OnClinkAtGizmoType(int idx)
        {
            toggles[idx].isOn = true;
        }
        
        /// <summary>
        /// Only the toggle being turned on posts. Its list position picks the type: 1 gives
        /// Position, 2 Scale and 3 Rotation. Position 0, or no toggle on (-1), gives Select.
        /// </summary>
        private void OnToggleChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }
        
            var index = toggles.FindIndex(iter => iter.isOn);
            var type = index switch
            {
                1 => GizmoType.Position,
                2 => GizmoType.Scale,
                3 => GizmoType.Rotation,
                _ => GizmoType.Select
            };
            InteractionEnv.CurrentGizmoType.Post(type);
        }

        public void ShowCurrentGizmoType(GizmoType currentType)
        {
            Debug.Log("GizmoControl: ShowCurrentGizmoType");
            // Uses the enum's numeric value as the list index; turning a toggle on raises
            // OnToggleChanged, which posts the type.
            toggles[(int)currentType].isOn = true;
        }

    }

    public class PlaneInfo
    {
        public PlaneAxis planeAxis;
        public Vector3 axixDir;
        public Vector3 position;
        public Plane plane;
        public Plane crossPlane;
    }
}
