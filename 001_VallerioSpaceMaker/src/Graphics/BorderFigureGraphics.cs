/*
 * Base for figures drawn as a fill plus a border, holding the border color, width (0–100 in the
 * inspector) and border mode that subclasses read when they build their mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;

namespace Vallerio.SpaceMaker.Graphics
{
    public abstract class BorderFigureGraphics : FigureGraphics
    {
        [SerializeField]
        protected Color borderColor = Color.white;

        [SerializeField]
        [Range(0f, 100f)]
        protected float borderWidth;

        [SerializeField]
        internal BorderMode borderMode;

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                // The mesh is rebuilt only when SetColor reports a changed color, while the width
                // setter below always marks the vertices dirty.
                if (SetPropertyUtil.SetColor(ref borderColor, value))
                {
                    SetVerticesDirty();
                }
            }
        }

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                SetVerticesDirty();
            }
        }
    }
}
