/*
 * Base for captured components that are Behaviours: adds the enabled flag on top of what
 * Component's Build and Solve handle, calling those first.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class BehaviourComponent : Component
    {
        public bool enable;
        
        internal Component Build(Behaviour behaviour)
        {
            base.Build(behaviour);
            
            enable = behaviour.enabled;
            
            return this;
        }

        internal void Solve(Behaviour behaviour)
        {
            base.Solve(behaviour);
            
            behaviour.enabled = enable;
        }
    }
}
