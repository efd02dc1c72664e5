using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class TypeEx
{
    /// <summary>
    /// Every concrete, non-generic class in the assemblies that derives from or implements
    /// baseType and has a public parameterless constructor.
    /// </summary>
    public static IEnumerable<Type> GetInstantiableImplementors(this Type baseType, Assembly[] assemblies)
    {
        return assemblies
            .SelectMany(GetLoadableTypes)
            .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                        && baseType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            .ToList();
    }

    /// <summary>
    /// An assembly whose references cannot all be loaded still gives the types that can.
    /// </summary>
    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }
}
