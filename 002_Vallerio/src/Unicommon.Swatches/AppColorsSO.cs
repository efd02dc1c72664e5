using System.Linq;
using UnityEngine;

namespace Unicommon.Swatches
{
    /// <summary>
    /// The app's colour palette asset, one per app. Instance is the palette loaded first, or else a
    /// new one of the app's own palette class (the concrete subclass), with its asset data.
    /// </summary>
    public abstract class AppColorsSO : ScriptableObject
    {
        private static AppColorsSO instance;

        public static AppColorsSO Instance
        {
            get
            {
                if (instance == null)
                {
                    var paletteType = typeof(AppColorsSO).GetInstantiableImplementors(new[] { typeof(AppColorsSO).Assembly }).First();
                    instance = (AppColorsSO)CreateInstance(paletteType);
                }
                return instance;
            }
        }

        public static AppColorsSO Object => Instance;

        protected virtual void OnEnable()
        {
            if (instance == null)
            {
                instance = this;
            }
        }
    }
}
