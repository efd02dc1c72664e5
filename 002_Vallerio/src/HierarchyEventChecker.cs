/*
 * Asks the HierarchyEventManager above it to refresh once at start and again whenever its direct
 * children change.
 */
using UnityEngine;

public class HierarchyEventChecker: MonoBehaviour
{
    private UnityEngine.Events.UnityAction NotifyHierarchyChange;

    private void Start()
    {
        NotifyHierarchyChange = GetComponentInParent<HierarchyEventManager>().UpdateExplorer;
        NotifyHierarchyChange?.Invoke();
    }

    private void OnTransformChildrenChanged()
    {
        NotifyHierarchyChange?.Invoke();
    }
}
