/*
 * Sets up a DIBase with a scope, the component value's name as ScopeName, and an optional origin
 * type.
 */
using System;
using UniRx;
using UniToolBox;

public class DI : DIBase
{
    public DI(DIScope scope, DIComponent component = DIComponent.None, Type originType = null)
    {
        Scope = scope;
        ScopeName = component.ToString();
        OriginType = originType;
    }
}
