// Stand-in for EnhancedScroller's grid-selection demo (EnhancedScrollerDemos.GridSelection): the row cell type that the demo's SelectedDelegate names; nothing calls into it.
using UnityEngine;

namespace EnhancedScrollerDemos.GridSelection
{
    public class RowCellView : MonoBehaviour
    {
    }
}
