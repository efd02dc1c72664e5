/*
 * Plain position, Euler rotation and scale that Node copies to and from Unity transforms.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class Transform
    {
        public Vector3 position;

        public Vector3 rotation;

        public Vector3 scale;
    }
}
