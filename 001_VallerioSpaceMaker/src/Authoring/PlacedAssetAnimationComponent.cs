/*
 * Copies the settings of a PlacedAssetAnimation (type, name, easing, duration, delay, iteration
 * and direction) into plain fields in Build and writes them back in Solve. Process adds or reuses
 * a PlacedAssetAnimation on the target GameObject and applies the stored values. It also passes
 * along an AnimationCurveSO looked up by name from the AuthoringFactorySO singleton.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class PlacedAssetAnimationComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.PlacedAssetAnimation;
        
        public AnimType type;
        public string name;
        public AnimEaseType easeType;
        public float duration;
        public float delay;
        public bool iteration;
        public AnimDirection direction;
        
        /// <summary>
        /// Reads the shared factory instance on every access instead of keeping it in a field.
        /// </summary>
        private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        public override void Process(GameObject gameObject)
        {
            var placedAnimation = gameObject.TryGetOrAddComponent<PlacedAssetAnimation>();
            if (placedAnimation)
            {
                Solve(placedAnimation);
            }
        }

        internal PlacedAssetAnimationComponent Build(PlacedAssetAnimation animation)
        {
            base.Build(animation);

            type = animation.Type;
            name = animation.Name;
            easeType = animation.EaseType;
            duration = animation.Duration;
            delay = animation.Delay;
            iteration = animation.Iteration;
            direction = animation.Direction;
            
            return this;
        }

        internal void Solve(PlacedAssetAnimation animation)
        {
            base.Solve(animation);
            
            // The curve asset is not stored in this component; it is looked up by the fixed name
            // "AnimationCurveSO" each time Solve runs.
            animation.SetPropertyValues(type, name, easeType, duration, delay, iteration, direction, 
                this.AuthoringFactorySO.FindScriptableObject<AnimationCurveSO>("AnimationCurveSO"));
        }
    }
}
