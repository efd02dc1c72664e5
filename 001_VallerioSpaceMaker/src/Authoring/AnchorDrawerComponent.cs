/*
 * Mirrors the settings of an AnchorDrawerGraphics as plain public fields so they can be stored and
 * reapplied. Build reads a live graphics object into the fields, Solve writes the fields back onto
 * one, and Process gets or adds the graphics on a GameObject and then calls Solve. Both Build and
 * Solve call the FigureComponent overloads first, so the shared figure settings travel together
 * with the anchor-specific ones.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AnchorDrawerComponent : FigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.AnchorDrawer;
        public string spriteUrl;
        public AnchorShape anchorShape;
        public Vector2 offset;
        public Vector2 anchorSize;
        public Vector2 tailSize;
        public float borderWidth;
        /// <summary>
        /// Stays white when Build has not filled it.
        /// </summary>
        public Color borderColor = Color.white;
        
        private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        public override void Process(GameObject gameObject)
        {
            var anchorDrawerGraphics = gameObject.TryGetOrAddComponent<Graphics.AnchorDrawerGraphics>();
            if (anchorDrawerGraphics)
            {
                Solve(anchorDrawerGraphics);
            }
        }
        
        internal AnchorDrawerComponent Build(Graphics.AnchorDrawerGraphics graphics)
        {
            base.Build(graphics);

            if(graphics.Sprite)
                spriteUrl = "asset://" + graphics.Sprite.name;
            
            anchorShape = graphics.Shape;
            offset = graphics.Offset;
            anchorSize = graphics.AnchorSize;
            tailSize = graphics.TailSize;
            borderWidth = graphics.BorderWidth;
            borderColor = graphics.BorderColor;
            
            return this;
        }
        
        internal void Solve(Graphics.AnchorDrawerGraphics graphics)
        {
            base.Solve(graphics);
            
            // sprite 가져오기 
            graphics.Sprite = AuthoringFactorySO.FindSprite(spriteUrl);

            graphics.Shape = anchorShape;
            graphics.Offset = offset;
            graphics.AnchorSize = anchorSize;
            graphics.TailSize = tailSize;
            graphics.BorderWidth = borderWidth;
            graphics.BorderColor = borderColor;
        }
    }
}
