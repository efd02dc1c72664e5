/*
 * Watches a target's world position, rotation and lossy scale, and logs each value when it
 * changes. The three observers poll the transform through UniRx ObserveEveryValueChanged. AddTo
 * ties them to ViewBehaviour, so they end when that behaviour's GameObject is destroyed, not when
 * this object is collected.
 */
using UnityEngine;
using System;
using UniRx;
using System.ComponentModel.Design;

namespace ContentStudio
{
    public class TransformProperty : Property
    {
        public GameObject Target { get; private set; }
        public MonoBehaviour ViewBehaviour { get; private set; }
        public TransformProperty(GameObject target, MonoBehaviour viewBehaviour) : base(PropertyType.Transform)
        {
            Target = target;
            ViewBehaviour = viewBehaviour;

            Subscribe();
        }

        ~TransformProperty()
        {

        }

        private void Subscribe()
        {
            // ObserveEveryValueChanged emits the current value first, so each handler logs once at
            // construction. Target must be non-null here.
            Target.transform.ObserveEveryValueChanged((x) => x.position).Subscribe(OnPropertyPosition).AddTo(ViewBehaviour);
            Target.transform.ObserveEveryValueChanged((x) => x.rotation).Subscribe(OnPropertyRotation).AddTo(ViewBehaviour);
            Target.transform.ObserveEveryValueChanged((x) => x.lossyScale).Subscribe(OnPropertyScale).AddTo(ViewBehaviour);
        }

        private void OnPropertyPosition(Vector3 position)
        {
            Debug.Log($"OnPropertyPosition : {position}");
        }
        
        private void OnPropertyRotation(Quaternion quaternion)
        {
            Debug.Log($"OnPropertyRotation : {quaternion}");
        }

        private void OnPropertyScale(Vector3 scale)
        {
            Debug.Log($"OnPropertyScale : {scale}");

        }
    }

}
