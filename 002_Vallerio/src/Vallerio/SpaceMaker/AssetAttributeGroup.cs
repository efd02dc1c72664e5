/*
 * Collects PropertyTracker components from this object and from child subtrees that are not assets
 * themselves, sorts them by type, and starts or stops them together. The list is rebuilt only when
 * OnComponentUpdate is invoked, and that hook is bound only while the component is enabled, so
 * propertyGroup keeps its last contents until the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public class AssetAttributeGroup : MonoBehaviour
    {
        [DisplayWithoutEdit]
        public List<PropertyTracker> propertyGroup = new List<PropertyTracker>();
        public Action OnComponentUpdate;



        private void OnEnable()
        {
            OnComponentUpdate = Configuration;
        }
        private void OnDisable()
        {
            OnComponentUpdate = null;
        }

        private void Configuration()
        {
            GenericConfiguration(out List<PropertyTracker> group);
            propertyGroup = group;

            // OrderBy is stable, so trackers that share a type keep their discovery order: this
            // object's own components first, then the children's.
            propertyGroup = group.OrderBy(i => (int)i.type).ToList();
        }
        private void GenericConfiguration<T>(out List<T> result)
        {
            result = new List<T>();

            foreach (T component in GetComponents<T>())
            {
                result.Add(component);
            }

            List<Transform> notAssetTransforms = new List<Transform>();
            for (int i=0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                // A child that carries an AssetStateMachine is skipped with its whole subtree, so
                // nested assets keep their trackers out of this group; the other subtrees are
                // searched including inactive objects.
                if(!child.TryGetComponent<AssetStateMachine>(out AssetStateMachine assetStateMachine))
                {
                    notAssetTransforms.Add(child);
                }
            }
            foreach (Transform target in notAssetTransforms)
            {
                T[] componentsInChildren = target.GetComponentsInChildren<T>(true);
                result.AddRange(componentsInChildren);
            }
        }

        public void StartAllTrackers(AssetStateMachine stateMachine)
        {
            propertyGroup.ForEach(t=>t.StartTracking(stateMachine));
        }
        public void StopAllTrackers()
        {
            propertyGroup.ForEach(t => t.StopTracking());
        }

    }
}
