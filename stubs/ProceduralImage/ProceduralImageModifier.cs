// Stand-in for Procedural UI Image (UnityEngine.UI.ProceduralImage): the base of the corner-radius modifiers and their ModifierID attribute.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierID : Attribute
    {
        public ModifierID(string name) => Name = name;

        public string Name { get; }
    }

    [DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        Graphic graphic;

        protected Graphic _Graphic => graphic != null ? graphic : graphic = GetComponent<Graphic>();

        // Radii of the top-left, top-right, bottom-right and bottom-left corners for the image's rect.
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
