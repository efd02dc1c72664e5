// Stand-in for UnityEngine.EventSystems (Unity UI package): UIBehaviour, raycasters, EventSystem and a host-side pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Raycasters.Add(this);
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
        private static PointerEventData s_Pointer;
        private static EventSystem s_PointerSystem;

        private GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                // Setting an EventSystem that is not in the list, or null, puts it at the front
                // here, while Unity logs an error and leaves the list unchanged.
                s_EventSystems.Remove(value);
                s_EventSystems.Insert(0, value);
            }
        }

        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is already under way returns silently here, while
            // Unity logs an error before returning.
            if (alreadySelecting || selected == m_CurrentSelected)
                return;
            alreadySelecting = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (raycaster != null && raycaster.IsActive())
                    raycaster.Raycast(eventData, raycastResults);
            }
            // Results are ordered only by sortingOrder, then depth, highest first, while Unity
            // first compares the raycasters' camera depth and their sort and render order
            // priorities, then sorting layer, sortingOrder, depth, distance and index.
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }

        // Host-side pointer (not Unity API): sends what the standalone input module would for a
        // mouse over the given object, without a raycast. Positions are screen pixels; Input's mouse follows it.
        public static PointerEventData pointer
        {
            get
            {
                if (s_Pointer == null || s_PointerSystem != current)
                {
                    s_PointerSystem = current;
                    s_Pointer = new PointerEventData(s_PointerSystem);
                }
                return s_Pointer;
            }
        }

        public static void Click(GameObject go)
        {
            var position = go == null ? Vector2.zero : (Vector2)go.transform.position;
            PointerDown(go, position);
            PointerUp(go);
        }

        public static void Drag(GameObject go, Vector2 from, Vector2 to, int steps = 4)
        {
            PointerDown(go, from);
            for (int i = 1; i <= steps; i++)
                PointerMove(from + (to - from) * ((float)i / steps), go);
            PointerUp(go);
        }

        public static void PointerDown(GameObject go, Vector2 position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var data = pointer;
            data.button = button;
            data.delta = position - data.position;
            data.position = position;
            Input.SetMousePosition(position);
            Input.SetMouseButton((int)button, true);
            data.Reset();
            data.pointerCurrentRaycast = RaycastOf(go, position);
            SetPointerOver(data, go);

            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;

            var system = current;
            if (system != null && system.m_CurrentSelected != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != system.m_CurrentSelected)
                system.SetSelectedGameObject(null, data);

            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (pressed == null)
                pressed = clickHandler;

            float time = Time.unscaledTime;
            if (pressed == data.lastPress && time - data.clickTime < 0.3f)
                data.clickCount++;
            else
                data.clickCount = 1;
            data.clickTime = time;

            data.pointerPress = pressed;
            data.rawPointerPress = go;
            data.pointerClick = clickHandler;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        public static void PointerMove(Vector2 position, GameObject over)
        {
            var data = pointer;
            data.delta = position - data.position;
            data.position = position;
            Input.SetMousePosition(position);
            data.pointerCurrentRaycast = RaycastOf(over, position);
            SetPointerOver(data, over);
            if (data.IsPointerMoving())
            {
                foreach (var hovered in data.hovered.ToArray())
                    ExecuteEvents.Execute(hovered, data, ExecuteEvents.pointerMoveHandler);
            }
            if (data.pointerDrag == null || !data.IsPointerMoving())
                return;

            var threshold = current == null ? 10 : current.pixelDragThreshold;
            if (!data.dragging && (!data.useDragThreshold || (data.pressPosition - position).sqrMagnitude >= threshold * threshold))
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
        }

        public static void PointerUp(GameObject over)
        {
            var data = pointer;
            Input.SetMouseButton((int)data.button, false);
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerClick == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);

            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.pointerClick = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;
        }

        // The mouse wheel turned by delta over the object (y > 0 away from the user): a scroll event to the first
        // handler up its hierarchy.
        public static void Scroll(GameObject over, Vector2 delta)
        {
            var data = pointer;
            data.position = over.transform.position;
            Input.SetMousePosition(data.position);
            Input.SetMouseScroll(delta.y);
            SetPointerOver(data, over);
            data.scrollDelta = delta;
            ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.scrollHandler);
            data.scrollDelta = Vector2.zero;
        }

        // Moves the pointer off every object (exit events), as when the mouse leaves the UI.
        public static void PointerExit()
        {
            SetPointerOver(pointer, null);
        }

        private static RaycastResult RaycastOf(GameObject go, Vector2 position)
        {
            if (go == null)
                return new RaycastResult();
            return new RaycastResult { gameObject = go, module = go.GetComponentInParent<BaseRaycaster>(), screenPosition = position };
        }

        // Exit for the objects left (up to the common parent), enter for the objects now under the pointer.
        private static void SetPointerOver(PointerEventData data, GameObject target)
        {
            if (data.pointerEnter == target)
                return;
            var newChain = new List<GameObject>();
            for (var t = target == null ? null : target.transform; t != null; t = t.parent)
                newChain.Add(t.gameObject);
            for (var t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && !newChain.Contains(t.gameObject); t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Remove(t.gameObject);
            }
            var old = data.hovered;
            data.pointerEnter = target;
            foreach (var go in newChain)
            {
                if (old.Contains(go))
                    break;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(go);
            }
        }
    }
}
