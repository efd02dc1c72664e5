// Stand-in for Crosstales Common (Crosstales.Common.Util): Singleton<T>, a MonoBehaviour made on first use and kept across scenes, and BaseHelper.FormatBytesToHRF.
using System;
using UnityEngine;

namespace Crosstales.Common.Util
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(instance.gameObject);
                    }
                }
                return instance;
            }
        }
    }

    public abstract class BaseHelper
    {
        static readonly string[] siUnits = { "B", "kB", "MB", "GB", "TB", "PB" };
        static readonly string[] binaryUnits = { "B", "KiB", "MiB", "GiB", "TiB", "PiB" };

        // Human-readable size: 1000-based units when useSI, else 1024-based, e.g. 1234567 bytes with useSI gives "1.23 MB".
        public static string FormatBytesToHRF(long bytes, bool useSI = false)
        {
            double step = useSI ? 1000 : 1024, value = Math.Abs(bytes);
            int unit = 0;
            while (value >= step && unit < siUnits.Length - 1)
            {
                value /= step;
                unit++;
            }
            return (bytes < 0 ? "-" : "") + value.ToString(unit == 0 ? "0" : "0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + (useSI ? siUnits : binaryUnits)[unit];
        }
    }
}
