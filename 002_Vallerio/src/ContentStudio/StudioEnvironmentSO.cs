/*
 * Singleton settings asset holding a single inspector-set flag for a dummy mode, reached through
 * its ScriptableSingleton base.
 */
using Vallerio;
using UnityEngine;

namespace ContentStudio
{
    [CreateAssetMenu(fileName = "StudioEnvironmentSO", menuName = "ScriptableObjects/StudioEnvironmentSO", order = 2)]
    public class StudioEnvironmentSO : ScriptableSingleton<StudioEnvironmentSO>
    {
        [SerializeField]
        private bool enableDummyMode;
    }
}
