// Stand-in for Runtime Inspector & Hierarchy (RuntimeInspectorNamespace): the hierarchy panel's selection and its change event; the panel is a host UI, so Select stands for the user picking objects in it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace RuntimeInspectorNamespace
{
    public class RuntimeHierarchy : MonoBehaviour
    {
        public delegate void SelectionChangedDelegate(ReadOnlyCollection<Transform> selection);

        public event SelectionChangedDelegate OnSelectionChanged;

        readonly List<Transform> selection = new List<Transform>();

        public bool Select(Transform selection)
        {
            this.selection.Clear();
            if (selection != null)
                this.selection.Add(selection);
            OnSelectionChanged?.Invoke(this.selection.AsReadOnly());
            return true;
        }
    }
}
