/*
 * Forwards every pointer hook unchanged to a StateMachine on the same GameObject, double click
 * included, so that component decides how the object reacts to hover, press, click and drag.
 */
using Vallerio.SpaceMaker;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ContentStudio
{
public class ObjectPointerEventBridge : PointerEventBridgeComponent//오브젝트가 눌렸을 때 처리할 로직
{
    StateMachine stateMachine;

    private void Awake()
    {
        // Looked up once, so the object must carry a StateMachine component before Awake runs or
        // every forwarded hook will fail.
        stateMachine = GetComponent<StateMachine>();
    }

    public override void OnPointerEnter(PointerEventData eventData)//커서가 위에 올라간 것을 의미
    {
        stateMachine.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        stateMachine.OnPointerExit(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        stateMachine.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        stateMachine.OnPointerUp(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        stateMachine.OnPointerClick(eventData);
    }

    /// <summary>
    /// The EventSystem has no double-click interface, so this hook runs only when other code calls
    /// it.
    /// </summary>
    public override void OnPointerDoubleClick(PointerEventData eventData)
    {
        stateMachine.OnPointerDoubleClick(eventData);
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        stateMachine.OnBeginDrag(eventData);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        stateMachine.OnDrag(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        stateMachine.OnEndDrag(eventData);
    }
}
}
