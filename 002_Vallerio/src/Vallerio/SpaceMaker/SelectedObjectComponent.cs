/*
 * Wraps the GameObject whose collider a raycast hit as an Object-type component and keeps the
 * pointer event that produced the selection. Create builds one from a hit. CloneToStatusChanged
 * copies another through the base copy constructor, which leaves pointerEventData null in the
 * copy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vallerio.SpaceMaker
{
    public class SelectedObjectComponent : BaseComponent
    {
        /// <summary>
        /// One-element array holding ExtendType's default value.
        /// </summary>
        public override ExtendType[] SupprtedExtends { get; protected set; } = new ExtendType[1];

        public PointerEventData pointerEventData;

        public SelectedObjectComponent(ref RaycastHit hit, Camera mainCamera, PointerEventData eventData) : base(
            hit.collider.gameObject, mainCamera, ComponentType.Object)
        {
            pointerEventData = eventData;
        }

        internal SelectedObjectComponent(SelectedObjectComponent other) : base(other)
        {
        }

        public static SelectedObjectComponent Create(ref RaycastHit hit, Camera mainCamera, PointerEventData eventData)
        {
            return new SelectedObjectComponent(ref hit, mainCamera, eventData);
        }

        public static SelectedObjectComponent CloneToStatusChanged(SelectedObjectComponent other)
        {
            return new SelectedObjectComponent(other);
        }
    }
}
