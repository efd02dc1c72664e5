/*
 * Receives screen pointer events and turns them into hover and selection changes on the shared
 * InteractionEnv. A press raycasts at the pointer, trying gizmo layers first, and sets
 * SelectedComponent to the component the factory builds, or to null. Drag begin, drag and end then
 * go to whatever is selected. Pointer moves repeat the raycast for HoverComponent, but only while
 * no press or drag is active. Changes of gizmo type rebuild the current selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Vallerio.SpaceMaker;
using VallerioUtils;
using UniRx;
using UniRx.Triggers;

namespace ContentStudio
{
public class ScreenInputTrigger : InSceneUniqueBehaviour, IPointerClickHandler, IScrollHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerMoveHandler
{
    [SerializeField]
    Camera mainCamera;
    [SerializeField]
    LayerMask layerMaskForGizmo;
    [SerializeField]
    LayerMask layerMaskForRay;
    [DI(DIScope.Scene, DIComponent.Gizmo)]
    InteractionEnv InteractionEnv { get; }

    /// <summary>
    /// A bit set of ScreenInputState flags. Press spans pointer down to up, Drag spans begin drag
    /// to end drag, and Select records whether the last press hit something.
    /// </summary>
    private int stateValue;

    /// <summary>
    /// Injection runs here so that InteractionEnv is already set when OnEnable subscribes to it.
    /// </summary>
    public ScreenInputTrigger() //Awake 전에 호출된다.
    {
        InjectorImpl.ProcessInject(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The observer is keyed by this, so OnDisable can remove it, and each re-enable adds it
        // again.
        InteractionEnv.CurrentGizmoType.AddObserver(this, OnGizmoType);
    }

    void OnDisable()
    {
        InteractionEnv.CurrentGizmoType.RemoveAllObserver(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        stateValue = stateValue.Merge(ScreenInputState.Drag);
        InteractionEnv.SelectedComponent.Value?.ProcessBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        InteractionEnv.SelectedComponent.Value?.ProcessDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        InteractionEnv.SelectedComponent.Value?.ProcessEndDrag(eventData);
        stateValue = stateValue.Revert(ScreenInputState.Drag);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (stateValue.IsValid(ScreenInputState.Drag))
        {
            return;
        }

        switch (eventData.button)
        {
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        stateValue = stateValue.Merge(ScreenInputState.Press);
        ProcessSelectedComponent(eventData);
    }

    public void OnPointerMove(PointerEventData eventData) //PointerEventData는 다양한 정보를 제공한다.
    {
        // Hover is frozen while a button is held or a drag is running, so the hovered component
        // cannot change under the pointer. The check matches if either bit is set.
        if (stateValue.IsValid(ScreenInputState.Press, ScreenInputState.Drag))
        {
            return;
        }

        Ray ray = mainCamera.ScreenPointToRay(eventData.position);
        // Gizmo layers are tried first, so a gizmo handle wins over an object even when the object
        // is nearer. The general mask is used only on a miss.
        bool isHitComponent = Physics.Raycast(ray, out RaycastHit hitInfo, mainCamera.farClipPlane, layerMaskForGizmo);

        if (!isHitComponent)
        {
            isHitComponent = Physics.Raycast(ray, out hitInfo, mainCamera.farClipPlane, layerMaskForRay);
        }

        if (isHitComponent)
        {
            var dir = hitInfo.transform.position - mainCamera.transform.position;
            Debug.DrawRay(mainCamera.transform.position, dir, Color.black);

            Debug.Log("OnPointerMove: ray hit to " + hitInfo.transform.gameObject.name);
            // The old hover target gets its not-hover call before it is replaced, and then the new
            // one gets its hover call. The factory returns null for layers other than 0 and the
            // gizmo layer, which leaves no hover target.
            InteractionEnv.HoverComponent.Value?.ProcessPointerNotHover();
            InteractionEnv.HoverComponent.DirectInvoke(ComponentFactory.Create(ref hitInfo, mainCamera, InteractionEnv, eventData));
            InteractionEnv.HoverComponent.Value?.ProcessPointerHover();
        }
        else
        {
            InteractionEnv.HoverComponent.Value?.ProcessPointerNotHover();
            InteractionEnv.HoverComponent.DirectInvoke(null);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Only Press is cleared here. Select stays set until a later press hits nothing.
        stateValue = stateValue.Revert(ScreenInputState.Press);
    }

    public void OnScroll(PointerEventData eventData)
    {
    }

    void ProcessSelectedComponent(PointerEventData eventData)//버튼 단위별로 처리, 버튼이 하나 눌렸을 때의 정보.
    {
        Ray ray = mainCamera.ScreenPointToRay(eventData.position);
        bool isHitComponent = Physics.Raycast(ray, out RaycastHit hit, mainCamera.farClipPlane, layerMaskForGizmo);

        if (!isHitComponent)
        {
            isHitComponent = Physics.Raycast(ray, out hit, mainCamera.farClipPlane, layerMaskForRay);
        }

        if (isHitComponent)
        {
            var dir = hit.transform.position - mainCamera.transform.position;
            Debug.DrawRay(mainCamera.transform.position, dir, Color.blue);
            // A new component is built on every press, even on the same object.
            InteractionEnv.SelectedComponent.DirectInvoke(ComponentFactory.Create(ref hit, mainCamera, InteractionEnv, eventData)); //interactionMode에서 사용,
            stateValue = stateValue.Merge(ScreenInputState.Select);
        }
        else
        {
            InteractionEnv.SelectedComponent.DirectInvoke(null);
            stateValue = stateValue.Revert(ScreenInputState.Select);
        }
    }

    private void OnGizmoType(GizmoType type)
    {
        if (InteractionEnv.CurrentGizmoType.IsNew == false)
        {
            return;
        }

        // With nothing selected there is nothing to rebuild. Otherwise the selection is replaced
        // by a clone, and CloneToStatusChanged throws for any type other than an object or gizmo
        // component.
        if (InteractionEnv.SelectedComponent.Value == null)
        {
            return;
        }

        //interactionMode에서 사용, 명시적
        InteractionEnv.SelectedComponent.DirectInvoke(ComponentFactory.CloneToStatusChanged(InteractionEnv.SelectedComponent.Value, InteractionEnv));
    }
}
}
