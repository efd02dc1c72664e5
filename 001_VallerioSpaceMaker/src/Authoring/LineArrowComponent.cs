/*
 * Records the LineArrowGraphics thickness, Sclar, minimum arrow width, start and end tailor
 * positions and tailor distance, on top of the figure data handled by FigureComponent. Build
 * copies them from a live graphic and Solve writes them back. Process fetches the graphic with
 * TryGetOrAddComponent and solves when it gets one. Every value is applied directly in Solve, with
 * no binding step.
 */
using System.Xml.Serialization;
using Vallerio.SpaceMaker.Graphics;

using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class LineArrowComponent : FigureComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.LineArrow;

        public float Thickness;
        public float Sclar;
        public float MinArrowWidth;
        public Vector3 StartTailorPosition;
        public Vector3 EndTailorPosition;
        public float TailorDistance;

        public override void Process(GameObject gameObject)
        {
            var graphics = gameObject.TryGetOrAddComponent<LineArrowGraphics>();
            if (graphics)
            {
                Solve(graphics);
            }
        }
        internal LineArrowComponent Build(LineArrowGraphics graphics)
        {
            base.Build(graphics);
            Sclar = graphics.Sclar;
            MinArrowWidth = graphics.MinArrowWidth;
            StartTailorPosition = graphics.StartTailorPosition;
            EndTailorPosition = graphics.EndTailorPosition;
            Thickness = graphics.Thickness;
            TailorDistance = graphics.TailorDistance;

            return this;
        }
        internal void Solve(LineArrowGraphics graphics)
        {
            // The base chain applies color, raycast and material settings before the arrow values.
            base.Solve(graphics);
            graphics.Sclar = Sclar;
            graphics.MinArrowWidth = MinArrowWidth;
            graphics.StartTailorPosition = StartTailorPosition;
            graphics.EndTailorPosition = EndTailorPosition;
            graphics.Thickness = Thickness;
            graphics.TailorDistance = TailorDistance;
        }
    }
}
