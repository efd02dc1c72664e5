/*
 * Records the persistent listeners of a UnityEvent and later re-adds them as runtime listeners on
 * another event. UnityEventCommon.Build stores each listener's target instance id, method name and
 * call state. Each UnityEventBinder variant's Solve looks the id up as a Component in a Document,
 * turns the method name into a delegate on that component's object and adds it. The variants
 * differ only in how many event arguments the delegate takes.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class UnityEventCommon
    {
        /// <summary>
        /// Build appends to this list, so building twice from the same event lists each listener
        /// twice.
        /// </summary>
        public List<UnityActionDesc> ActionDescList = new List<UnityActionDesc>();
        
        internal virtual void Build(UnityEvent unityEvent)
        {
            // A null event leaves the list as it is.
            if ((unityEvent as UnityEvent) == null)
                return;
                
            for (var i = 0; i < unityEvent.GetPersistentEventCount(); ++i)
            {
                // Listeners switched Off or whose target is gone are skipped, so they are never
                // restored.
                if (unityEvent.GetPersistentListenerState(i) != UnityEventCallState.Off && unityEvent.GetPersistentTarget(i) != null)
                {
                    ActionDescList.Add(new UnityActionDesc()
                    {
                        RefId = unityEvent.GetPersistentTarget(i).GetInstanceID(),
                        FuncName = unityEvent.GetPersistentMethodName(i),
                        CallState = unityEvent.GetPersistentListenerState(i)
                    });
                }
            }
        }
    }
    
    public class UnityEventBinder<T> : UnityEventCommon where T : UnityEvent
    {
        internal virtual void Solve(Document document, ref bool result, ref T events)
        {
            // With nothing recorded, result is left unchanged and no listener is added.
            if (ActionDescList.Count == 0)
            {
                result &= result;
                return;
            }
            
            for(int i = 0; i < ActionDescList.Count; i++)
            {
                var actionDesc = ActionDescList[i];
                UnityEngine.Object refObject = null;
                // The component must be found and its refObject still alive; otherwise this entry
                // adds nothing.
                if (document.TryFind<Component>(actionDesc.RefId, out var component) && component.refObject)
                {
                    refObject = component.refObject;
                    events.AddListener(component.refObject.ToUnityAction(actionDesc.FuncName));
                }
                // The loop does not stop on a failure: with three entries where the second cannot
                // be found, the first and third are still added and result ends false.
                result = result && refObject != null;
            }
        }
    }
    
    public class UnityEventBinder<T, P1> : UnityEventCommon where T : UnityEvent<P1>
    {
        internal virtual void Solve(Document document, ref bool result, ref T events)
        {
            if (ActionDescList.Count == 0)
            {
                result &= result;
                return;
            }
            
            for(int i = 0; i < ActionDescList.Count; i++)
            {
                var actionDesc = ActionDescList[i];
                UnityEngine.Object refObject = null;
                // Same lookup as the parameterless variant; the delegate takes one argument of
                // type P1.
                if (document.TryFind<Component>(actionDesc.RefId, out var component) && component.refObject)
                {
                    refObject = component.refObject;
                    events.AddListener(component.refObject.ToUnityAction<P1>(actionDesc.FuncName));
                }
                result = result && refObject != null;
            }
        }
    }
    
    public class UnityEventBinder<T, P1, P2> : UnityEventCommon where T : UnityEvent<P1, P2>
    {
        internal virtual void Solve(Document document, ref bool result, ref T events)
        {
            if (ActionDescList.Count == 0)
            {
                result &= result;
                return;
            }
            
            for(int i = 0; i < ActionDescList.Count; i++)
            {
                var actionDesc = ActionDescList[i];
                UnityEngine.Object refObject = null;
                // Same lookup again; the delegate here takes P1 and P2.
                if (document.TryFind<Component>(actionDesc.RefId, out var component) && component.refObject)
                {
                    refObject = component.refObject;
                    events.AddListener(component.refObject.ToUnityAction<P1, P2>(actionDesc.FuncName));
                }
                result = result && refObject != null;
            }
        }
    }
    
    public class UnityEventBinder<T, P1, P2, P3> : UnityEventCommon where T : UnityEvent<P1, P2, P3>
    {
        internal virtual void Solve(Document document, ref bool result, ref T events)
        {
            if (ActionDescList.Count == 0)
            {
                result &= result;
                return;
            }
            
            for(int i = 0; i < ActionDescList.Count; i++)
            {
                var actionDesc = ActionDescList[i];
                UnityEngine.Object refObject = null;
                // Same lookup again; the delegate here takes P1, P2 and P3.
                if (document.TryFind<Component>(actionDesc.RefId, out var component) && component.refObject)
                {
                    refObject = component.refObject;
                    events.AddListener(component.refObject.ToUnityAction<P1, P2, P3>(actionDesc.FuncName));
                }
                result = result && refObject != null;
            }
        }
    }
}
