// Stand-in for UniRx.Triggers: OnDestroyAsObservable through a trigger component whose OnDestroy the frame loop calls.
using System;
using System.Reactive.Subjects;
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

    public static class ObservableTriggerExtensions
    {
        // Emits once, when the component's GameObject is destroyed (at once if it already is).
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null)
            {
                return Rx.Return(Unit.Default);
            }
            var trigger = component.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            return trigger.OnDestroyAsObservable();
        }
    }
}
