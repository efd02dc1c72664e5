using System;

namespace VallerioUtils
{
    /// <summary>
    /// A plain class of which one instance is made, on first use, through its parameterless
    /// constructor (non-public ones too).
    /// </summary>
    public abstract class Singleton<T> where T : Singleton<T>
    {
        private static T instance;

        public static T Instance => instance ??= (T)Activator.CreateInstance(typeof(T), true);
    }
}
