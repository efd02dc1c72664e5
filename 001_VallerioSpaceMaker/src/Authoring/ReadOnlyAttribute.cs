/*
 * Declares a marker attribute with no data, usable on serialized fields through PropertyAttribute.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
