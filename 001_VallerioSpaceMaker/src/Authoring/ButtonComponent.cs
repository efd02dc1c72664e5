using UnityEngine;
using UnityEngine.UI;

namespace Vallerio.SpaceMaker.Authoring
{
    /// <summary>
    /// Captures a UI Button and later rewires its click listeners. Build records the Selectable
    /// settings and the persistent onClick targets. Solve only restores the Selectable settings,
    /// and listeners are attached separately through PostBind.
    /// </summary>
    public class ButtonComponent : SelectableComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.Button;
        public override bool NeedToBinding { get; } = true;
        public UnityEventBinder<Button.ButtonClickedEvent> clickedEventBinder = new UnityEventBinder<Button.ButtonClickedEvent>();
        
        public override void Process(GameObject gameObject)
        {
            var button = gameObject.TryGetOrAddComponent<Button>();
            if (button)
            {
                Solve(button);
            }
        }
        
        public override bool PostBind(BindingType type)
        {
            // Returns false when the node's GameObject has no Button, so nothing is bound.
            if (refNode.RefGameObject.TryGetComponent<Button>(out var button))
                return Bind(button, type);
            
            return false;
        }
        
        internal ButtonComponent Build(Button button)
        {
            base.Build(button);
            
            clickedEventBinder.Build(button.onClick);
            
            return this;
        }
        
        internal void Solve(Button button)
        {
            base.Solve(button);
        }

        private bool Bind(Button button, BindingType type)
        {
            var isBound = true;
            // Binding types without the Event flag leave the button untouched and report success.
            if ((type & BindingType.Event) != 0)
            {
                var onClick = button.onClick;
                // Clears runtime listeners first so repeated binding does not stack duplicate
                // handlers; Solve adds to this same event object, so resolved targets stay
                // attached even when isBound comes back false.
                onClick.RemoveAllListeners();
                clickedEventBinder.Solve(refDocument, ref isBound, ref onClick);
                if (isBound)
                    button.onClick = onClick;
            }
            
            return isBound;
        }
    }
}
