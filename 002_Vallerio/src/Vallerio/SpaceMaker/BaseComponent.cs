/*
 * An abstract base for the components that the input code builds for a hit object. It holds the
 * target, the camera and the type, along with the supported trackers and extends. It also provides
 * empty drag and hover hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Vallerio.SpaceMaker
{
    public abstract class BaseComponent
    {
        #region constructor
        public BaseComponent(GameObject targetObject, Camera mainCamera, ComponentType type)
        {
            this.TargetObject = targetObject;
            // When the hit object has a Collider, the target becomes its parent, so a child
            // collider selects the whole model. At the hierarchy root the object itself is used.
            if (targetObject.TryGetComponent<Collider>(out var collider))
            {
                var tr = targetObject.transform;
                this.TargetObject = tr.parent == null ? targetObject : tr.parent.gameObject;
            }
            this.MainCamera = mainCamera;
            this.Type = type;
        }

        /// <summary>
        /// Shares the same target, camera and type references. The supported-property and extend
        /// arrays start from their defaults and are not taken from other.
        /// </summary>
        public BaseComponent(BaseComponent other)
        {
            this.TargetObject = other.TargetObject;
            this.MainCamera = other.MainCamera;
            this.Type = other.Type;
        }

        #endregion

        #region public 
        /// <summary>
        /// 선택된 게임 오브젝트
        /// </summary>
        public GameObject TargetObject { get; protected set; }
        /// <summary>
        /// viewer의 카메라
        /// </summary>
        public Camera MainCamera { get; private set; }
        public ComponentType Type { get; private set; }
        /// <summary>
        /// 선택된 게임 오브젝트가 어떤 트랙커 프로퍼티를 가지고 있는지
        /// </summary>
        public virtual global::TrackerType[] SupprtedProperties { get; protected set; } = new global::TrackerType[1];
        /// <summary>
        /// 선택된 게임 오브젝트가 어떤 확장 기능을 제공하는지
        /// </summary>
        public virtual ExtendType[] SupprtedExtends { get; protected set; } = new ExtendType[] { };

        /// <summary>
        /// These hooks are empty so callers can forward drag and hover events to any component.
        /// Subclasses override only the ones they use.
        /// </summary>
        public virtual void ProcessBeginDrag(PointerEventData eventData) { }
        public virtual void ProcessDrag(PointerEventData eventData) { }
        public virtual void ProcessEndDrag(PointerEventData eventData) { }
        public virtual void ProcessPointerHover() { }
        public virtual void ProcessPointerNotHover() { }
        #endregion
    }
}
