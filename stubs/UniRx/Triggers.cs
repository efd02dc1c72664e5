// Stand-in for UniRx.Triggers: OnDestroy, Update and LateUpdate observables through trigger components whose messages the frame loop calls.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool destroyed;
        Subject<Unit> onDestroy;

        void OnDestroy()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (destroyed || this == null)
            {
                return Rx.Return(Unit.Default);
            }
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }
    }

    // Emits in its Update (while the object is active and the trigger enabled); completes when destroyed.
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);
        void OnDestroy() => update?.OnCompleted();
        public IObservable<Unit> UpdateAsObservable() => update ?? (update = new Subject<Unit>());
    }

    public class ObservableLateUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> lateUpdate;

        void LateUpdate() => lateUpdate?.OnNext(Unit.Default);
        void OnDestroy() => lateUpdate?.OnCompleted();
        public IObservable<Unit> LateUpdateAsObservable() => lateUpdate ?? (lateUpdate = new Subject<Unit>());
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null)
                return Rx.Empty<Unit>();
            return GetOrAdd<ObservableUpdateTrigger>(component).UpdateAsObservable();
        }

        public static IObservable<Unit> LateUpdateAsObservable(this Component component)
        {
            if (component == null)
                return Rx.Empty<Unit>();
            return GetOrAdd<ObservableLateUpdateTrigger>(component).LateUpdateAsObservable();
        }

        static T GetOrAdd<T>(Component component) where T : Component
        {
            var trigger = component.GetComponent<T>();
            return trigger != null ? trigger : component.gameObject.AddComponent<T>();
        }

        // Emits once, when the component's GameObject is destroyed (at once if it already is).
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null)
            {
                return Rx.Return(Unit.Default);
            }
            return GetOrAdd<ObservableDestroyTrigger>(component).OnDestroyAsObservable();
        }
    }
}
