/*
 * Base for components built from Unity UI Selectables. Build stores interactable and transition
 * after the base state, and Solve writes both back after base.Solve; subclasses such as the input
 * field component reach these through their own base calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class SelectableComponent : Component
    {
        public bool interactable;
        public Selectable.Transition transition;
        
        internal SelectableComponent Build(Selectable selectable)
        {
            base.Build(selectable);
            
            interactable = selectable.interactable;
            transition = selectable.transition;
            
            return this;
        }

        internal void Solve(Selectable selectable)
        {
            base.Solve(selectable);
            
            selectable.interactable = interactable;
            selectable.transition = transition;
        }
    }
}
