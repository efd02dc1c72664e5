    /*
     * A serializable holder for the gizmo's three axis objects and its center object, which are
     * assigned in the Inspector.
     */
    using UnityEngine;
using System;

namespace Vallerio.SpaceMaker
{
    [Serializable]
    public class GizmoParts
    {
        [SerializeField]
        public GameObject xAxisObject;
        [SerializeField]
        public GameObject yAxisObject;
        [SerializeField]
        public GameObject zAxisObject;
        [SerializeField]
        public GameObject centerObject;
    }
}
