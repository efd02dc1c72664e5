using System;
using UnityEngine;

namespace Vallerio.Settings
{
    /// <summary>
    /// Keeps the service environment, domain and language as the int PlayerPrefs that
    /// NetworkProviderSO reads ("EnvType", "EnvUrlType", "EnvLngType"; 0 when never set).
    /// </summary>
    public class EnvAdmin : VallerioUtils.Singleton<EnvAdmin>
    {
        private const string EnvTypeKey = "EnvType";
        private const string EnvUrlTypeKey = "EnvUrlType";
        private const string EnvLngTypeKey = "EnvLngType";

        /// <summary>
        /// Stores the three values; onChanged runs when any of them differs from the one stored before.
        /// </summary>
        public void SetConfiguration(EnvType envType, DomainType domainType, LngType lngType, Action onChanged)
        {
            bool changed = Store(EnvTypeKey, (int)envType) | Store(EnvUrlTypeKey, (int)domainType) | Store(EnvLngTypeKey, (int)lngType);
            PlayerPrefs.Save();

            if (changed)
            {
                onChanged?.Invoke();
            }
        }

        private static bool Store(string key, int value)
        {
            bool changed = PlayerPrefs.GetInt(key) != value;
            PlayerPrefs.SetInt(key, value);
            return changed;
        }
    }
}
