// Stand-in for EnhancedScroller (EnhancedUI): the base of a cell view the scroller recycles by cellIdentifier.
// Compiled with the project, beside EnhancedScroller.cs.
using System;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;
    }
}
