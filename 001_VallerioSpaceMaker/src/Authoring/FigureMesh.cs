/*
 * Plain data holder for a figure mesh: one color plus two Vector2 lists named vertexs and indices,
 * both starting empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{
    public class FigureMesh
    {
        public Color color;
        public List<Vector2> vertexs = new List<Vector2>();
        public List<Vector2> indices = new List<Vector2>();
    }
}
