/*
 * Forwards RuntimeHierarchy selection changes as a single Transform.
 */
using System.Linq;
using UnityEngine;
using RuntimeInspectorNamespace;

public class HierarchyUIBehaviour : MonoBehaviour
{
    public VallerioUtils.Event<Transform> OnSelectionChanged = new VallerioUtils.Event<Transform>();

    [SerializeField]
    private RuntimeHierarchy runtimeHierarchy;

    private void Start()
    {
        runtimeHierarchy.OnSelectionChanged += (selected) =>
        {
            // An empty selection is ignored, so clearing the selection notifies no one; when
            // several objects are selected, only the last is passed on.
            if (selected.Count <= 0)
            {
                return;
            }

            var selectedObject = selected.Last();
            OnSelectionChanged.DirectInvoke(selectedObject);
        };
    }
}
