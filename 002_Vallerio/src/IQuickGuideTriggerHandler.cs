/*
 * Exposes a UnityEvent<int> named for guide completion and two setup methods.
 */
using UnityEngine.Events;

public interface IQuickGuideTriggerHandler
{
    UnityEvent<int> guideCompleteEvent { get; set; }
    void InitQuickGuideTrigger();
    void SetTargetAreas();
}
