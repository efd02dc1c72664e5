using Vallerio.SpaceMaker.Graphics;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TextureGraphicsComponent : FigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.TextureGraphics;
        
        public string spriteUrl;
        public Direction direction;
        public Vector2 offset;
        public Vector2 size;

        private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;
        
        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<TextureGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }

        internal TextureGraphicsComponent Build(TextureGraphics graphics)
        {
            base.Build(graphics);
            
            spriteUrl = "asset://" + graphics.Sprite.name;
            direction = graphics.PositionDirection;
            offset = graphics.Offset;
            size = graphics.Size;
            
            return this;
        }

        internal void Solve(TextureGraphics graphics)
        {
            base.Solve(graphics);
            
            graphics.Sprite            = AuthoringFactorySO.FindSprite(spriteUrl);
            graphics.PositionDirection = direction;
            graphics.Offset            = offset;
            graphics.Size              = size;
        }
    }
}
