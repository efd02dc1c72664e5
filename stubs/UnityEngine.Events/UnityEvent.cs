// Stand-in for UnityEngine.Events (Unity engine core): UnityAction delegates and UnityEvent with persistent and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public UnityEventCallState callState;
        }

        private readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized]
        private readonly List<Delegate> m_RuntimeCalls = new List<Delegate>();

        protected abstract Type[] ArgumentTypes { get; }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].methodName;
        }

        public UnityEventCallState GetPersistentListenerState(int index)
        {
            return m_PersistentCalls[index].callState;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            m_PersistentCalls[index].callState = state;
        }

        // What the editor's UnityEventTools.AddPersistentListener (or a scene file) would store.
        public void AddPersistentListener(Object target, string methodName, UnityEventCallState state = UnityEventCallState.RuntimeOnly)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, callState = state });
        }

        public void RemoveAllListeners()
        {
            m_RuntimeCalls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            m_RuntimeCalls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_RuntimeCalls.Remove(call);
        }

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
        {
            for (var type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var method = type.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argumentTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }

        // Persistent calls run first, then the runtime listeners, as Unity's invokable call list does.
        protected Delegate[] InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.callState == UnityEventCallState.Off || call.target == null || string.IsNullOrEmpty(call.methodName))
                    continue;
                // No listener mode or stored argument is kept here: a method taking the event's
                // argument types is tried first, then a parameterless one. Unity instead calls the
                // method in the mode the serialized listener names, which can also pass one stored
                // int, float, string, bool or Object argument.
                var method = GetValidMethodInfo(call.target, call.methodName, ArgumentTypes);
                var callArgs = args;
                if (method == null)
                {
                    method = GetValidMethodInfo(call.target, call.methodName, Type.EmptyTypes);
                    callArgs = null;
                }
                try
                {
                    method?.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            return m_RuntimeCalls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] ArgumentTypes => Type.EmptyTypes;
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistent(Array.Empty<object>()))
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistent(new object[] { arg0 }))
                call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1) };
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in InvokePersistent(new object[] { arg0, arg1 }))
                call(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1), typeof(T2) };
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in InvokePersistent(new object[] { arg0, arg1, arg2 }))
                call(arg0, arg1, arg2);
        }
    }
}
