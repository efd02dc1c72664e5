/*
 * Singleton asset that maps each StringBufferType to a Korean and an English text and returns the
 * one for the current language.
 */
using Vallerio;
using UnityEngine;

namespace ContentStudio
{
    [System.Serializable]
    public class StringBuffer
    {
        [TextArea]
        public string ko;
        [TextArea]
        public string en;
    }

    [CreateAssetMenu(fileName = "StringBufferSO", menuName = "ScriptableObjects/StringBufferSO", order = 2)]
    public class StringBufferSO : ScriptableSingleton<StringBufferSO>
    {
        [SerializeField]
        private SerializableDictionary<StringBufferType, StringBuffer> buffer;

        private bool isKorean = true;

        /// <summary>
        /// Casts the shared Instance with as, so the result is null when Instance is not a T.
        /// </summary>
        public static T Object<T>() where T : StringBufferSO
        {
            return Instance as T;
        }

        public string GetBuffer(StringBufferType type)
        {
            // isKorean starts true, so Korean text is returned unless the flag is switched off.
            // The type must have an entry in buffer.
            if (isKorean == false)
            {
                return buffer[type].en;
            }

            return buffer[type].ko;
        }
    }
}
