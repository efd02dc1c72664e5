/*
 * Single ToBind method that takes a PropertyTracker.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker
{
    public interface IPropertyTrackerBinder
    {
        void ToBind(PropertyTracker tracker);
    }
}
