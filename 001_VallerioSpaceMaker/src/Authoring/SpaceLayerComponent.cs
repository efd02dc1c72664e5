/*
 * Captures a SpaceLayer's spaceLayerPreference and restores it. Process adds or reuses a
 * SpaceLayer on the GameObject, activates that GameObject, and passes the stored preference to
 * SetStudioProjectPreference.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class SpaceLayerComponent : BehaviourComponent
    {
        public SpaceLayerPreference spaceLayerPreference;

        public override void Process(GameObject gameObject)
        {
            var preference = gameObject.TryGetOrAddComponent<SpaceLayer>();
            if (preference)
            {
                Solve(preference);
            }
        }
        
        /// <summary>
        /// Returns the instance typed as BehaviourComponent, so callers needing SpaceLayerComponent
        /// members must cast.
        /// </summary>
        internal BehaviourComponent Build(SpaceLayer preference)
        {
            base.Build(preference);
            
            spaceLayerPreference = preference.spaceLayerPreference;

            return this;
        }

        internal void Solve(SpaceLayer preference)
        {
            base.Solve(preference);
            
            preference.gameObject.SetActive(true);
            preference.SetStudioProjectPreference(spaceLayerPreference);
        }
    }
}
