// Stand-in for Runtime Inspector & Hierarchy (RuntimeInspectorNamespace): the hierarchy panel, a row per object of its
// scene (named after the object, nested as the scene is) that a click selects, its selection and the change event.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RuntimeInspectorNamespace
{
    public class RuntimeHierarchy : MonoBehaviour
    {
        public delegate void SelectionChangedDelegate(ReadOnlyCollection<Transform> selection);

        public event SelectionChangedDelegate OnSelectionChanged;

        readonly List<Transform> selection = new List<Transform>();
        readonly Dictionary<Transform, Transform> rows = new Dictionary<Transform, Transform>();

        public bool Select(Transform selection)
        {
            this.selection.Clear();
            if (selection != null)
                this.selection.Add(selection);
            OnSelectionChanged?.Invoke(this.selection.AsReadOnly());
            return true;
        }

        // The rows follow the scene every frame: new objects get one, moved or renamed ones follow, destroyed ones lose it.
        void LateUpdate()
        {
            foreach (var root in gameObject.scene.GetRootGameObjects())
                Row(root.transform, transform);
            foreach (var gone in rows.Keys.Where(t => t == null).ToList())
            {
                Destroy(rows[gone].gameObject);
                rows.Remove(gone);
            }
        }

        void Row(Transform target, Transform parent)
        {
            if (target == transform)
                return;
            if (!rows.TryGetValue(target, out var row))
            {
                row = new GameObject(target.name, typeof(RectTransform)).transform;
                row.gameObject.AddComponent<Button>().onClick.AddListener(() => Select(target));
                rows[target] = row;
            }
            row.name = target.name;
            if (row.parent != parent)
                row.SetParent(parent, false);
            foreach (Transform child in target)
                Row(child, row);
        }
    }
}
