using System;
using System.Reflection;
using UnityEngine.Events;

/// <summary>
/// Builds UnityActions bound to a named instance method of an object, as a persistent listener
/// names its target and method.
/// </summary>
public static class UnityActionEx
{
    public static UnityAction ToUnityAction(this UnityEngine.Object target, string methodName)
    {
        return (UnityAction)Bind(typeof(UnityAction), target, methodName);
    }

    public static UnityAction<P1> ToUnityAction<P1>(this UnityEngine.Object target, string methodName)
    {
        return (UnityAction<P1>)Bind(typeof(UnityAction<P1>), target, methodName, typeof(P1));
    }

    public static UnityAction<P1, P2> ToUnityAction<P1, P2>(this UnityEngine.Object target, string methodName)
    {
        return (UnityAction<P1, P2>)Bind(typeof(UnityAction<P1, P2>), target, methodName, typeof(P1), typeof(P2));
    }

    public static UnityAction<P1, P2, P3> ToUnityAction<P1, P2, P3>(this UnityEngine.Object target, string methodName)
    {
        return (UnityAction<P1, P2, P3>)Bind(typeof(UnityAction<P1, P2, P3>), target, methodName, typeof(P1), typeof(P2), typeof(P3));
    }

    /// <summary>
    /// Looks up the method, public or not, on the target's class and then its base classes.
    /// </summary>
    private static Delegate Bind(Type delegateType, UnityEngine.Object target, string methodName, params Type[] parameterTypes)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var method = type.GetMethod(methodName, flags, null, parameterTypes, null);
            if (method != null)
            {
                return Delegate.CreateDelegate(delegateType, target, method);
            }
        }
        throw new MissingMethodException(target.GetType().FullName, methodName);
    }
}
