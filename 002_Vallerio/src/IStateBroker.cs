/*
 * Shares two Event<bool> flags for animation and preview play, registers and drops state machines
 * by int id through Ensure and Neglect, and forwards world clicks, key control start and stop, and
 * pointer-up and drag events.
 */
using Vallerio.SpaceMaker;
using VallerioUtils;
using UnityEngine.EventSystems;

public interface IStateBroker
{
    Event<bool> IsPlayAnimation { get; set; }
    Event<bool> IsPlayPreview { get; set; }

    void Ensure(int id, StateMachine machine);
    void Neglect(int id);
    void OnClickAtWorld();

    void StartKeyControl();
    void StopKeyControl();

    void PassOnPointerUpEvent(PointerEventData eventData);
    void PassOnBeginDragEvent(PointerEventData eventData);
    void PassOnDragEvent(PointerEventData eventData);
    void PassOnEndDragEvent(PointerEventData eventData);
}
