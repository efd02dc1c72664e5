using System;

namespace UniToolBox
{
    /// <summary>
    /// What a [DI] mark asks for: the scope that decides how long the instance lives, the name of
    /// the scope (a DIComponent name) and the class to make when the member's type is an interface.
    /// InjectorImpl reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public abstract class DIBase : Attribute
    {
        public DIScope Scope { get; protected set; }
        public string ScopeName { get; protected set; }
        public Type OriginType { get; protected set; }
    }
}
