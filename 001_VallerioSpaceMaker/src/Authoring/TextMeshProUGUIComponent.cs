/*
 * Handles TextMeshProUGUI text by forwarding Build and Solve to TMP_TextComponent, adding nothing
 * beyond its own ComponentType. Process adds or reuses a TextMeshProUGUI on the GameObject first.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TextMeshProUGUIComponent : TMP_TextComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.TextMeshProUGUI;

        public override void Process(GameObject gameObject)
        {
            var text = gameObject.TryGetOrAddComponent<TMPro.TextMeshProUGUI>();
            if (text)
            {
                Solve(text);
            }
        }
        
        /// <summary>
        /// Returns the instance typed as TMP_TextComponent rather than TextMeshProUGUIComponent.
        /// </summary>
        internal TMP_TextComponent Build(TMPro.TextMeshProUGUI textMeshProUGUI)
        {
            base.Build(textMeshProUGUI);
            
            
            return this;
        }

        internal void Solve(TMPro.TextMeshProUGUI textMeshProUGUI)
        {
            base.Solve(textMeshProUGUI);
            
            
        }
    }
}
