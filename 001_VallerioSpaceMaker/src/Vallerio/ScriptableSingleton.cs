using UnityEngine;

namespace Vallerio
{
    /// <summary>
    /// ScriptableObject with one runtime instance: the one loaded or created first, or a new
    /// one made on first use when none exists.
    /// </summary>
    public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CreateInstance<T>();
                }
                return instance;
            }
        }

        protected virtual void OnEnable()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
