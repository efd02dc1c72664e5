// Stand-in for EnhancedScroller (EnhancedUI): a recycling list that asks its delegate for the cell count, sizes and views and places the visible cells under Container.
// Compiled with the project, not in Stubs.csproj: it uses IEnhancedScrollerDelegate and the delegates that live in the project's EnhancedUI folder.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    [RequireComponent(typeof(RectTransform))]
    public class EnhancedScroller : MonoBehaviour, IScrollHandler
    {
        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public enum CellViewPositionEnum
        {
            Before,
            After
        }

        public ScrollDirectionEnum scrollDirection;
        public ScrollerTweeningChangedDelegate scrollerTweeningChanged;

        public IEnhancedScrollerDelegate Delegate { get; set; }
        public RectTransform Container { get; private set; }

        readonly List<float> starts = new List<float>();
        readonly List<float> sizes = new List<float>();
        readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();
        Transform recycledContainer;
        float scrollPosition, contentSize;

        bool Vertical => scrollDirection == ScrollDirectionEnum.Vertical;
        float ViewportSize => Vertical ? ((RectTransform)transform).rect.height : ((RectTransform)transform).rect.width;

        public float ScrollSize => Mathf.Max(contentSize - ViewportSize, 0f);
        public float NormalizedScrollPosition => ScrollSize > 0f ? scrollPosition / ScrollSize : 0f;
        public int StartCellViewIndex { get; private set; }
        public int EndCellViewIndex { get; private set; }

        // The content moves under the scroller's own rect: Container is anchored at its top (or left)
        // edge and holds a layout group whose spacing and padding the cells are placed by.
        void Awake()
        {
            var container = new GameObject("Container", typeof(RectTransform));
            Container = (RectTransform)container.transform;
            Container.SetParent(transform, false);
            Container.anchorMin = Vertical ? new Vector2(0f, 1f) : Vector2.zero;
            Container.anchorMax = Vertical ? Vector2.one : new Vector2(0f, 1f);
            Container.pivot = Vertical ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
            Container.sizeDelta = Vector2.zero;
            // The scroller places the cells itself, where its group would past the cells scrolled out of view: the group
            // holds the settings and lays out nothing.
            if (Vertical)
                container.AddComponent<VerticalLayoutGroup>().enabled = false;
            else
                container.AddComponent<HorizontalLayoutGroup>().enabled = false;
            var recycled = new GameObject("Recycled Cells", typeof(RectTransform));
            recycled.transform.SetParent(transform, false);
            recycled.SetActive(false);
            recycledContainer = recycled.transform;
        }

        public void ReloadData(float scrollPositionFactor = 0f)
        {
            foreach (var cell in activeCells.ToArray())
                Recycle(cell);
            var layout = Container.GetComponent<HorizontalOrVerticalLayoutGroup>();
            float spacing = layout.spacing;
            float padBefore = Vertical ? layout.padding.top : layout.padding.left;
            float padAfter = Vertical ? layout.padding.bottom : layout.padding.right;
            starts.Clear();
            sizes.Clear();
            int count = Delegate != null ? Delegate.GetNumberOfCells(this) : 0;
            float offset = padBefore;
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                    offset += spacing;
                starts.Add(offset);
                sizes.Add(Delegate.GetCellViewSize(this, i));
                offset += sizes[i];
            }
            contentSize = offset + padAfter;
            Container.sizeDelta = Vertical ? new Vector2(0f, contentSize) : new Vector2(contentSize, 0f);
            SetScrollPositionImmediately(scrollPositionFactor * ScrollSize);
        }

        public void SetScrollPositionImmediately(float scrollPosition)
        {
            this.scrollPosition = Mathf.Clamp(scrollPosition, 0f, ScrollSize);
            Container.anchoredPosition = Vertical ? new Vector2(0f, this.scrollPosition) : new Vector2(-this.scrollPosition, 0f);
            RefreshActive();
        }

        // The mouse wheel, as its ScrollRect takes it: the content moves back by the larger part of the delta (a unit
        // a unit; y > 0 towards the start).
        public void OnScroll(PointerEventData eventData)
        {
            var delta = eventData.scrollDelta;
            SetScrollPositionImmediately(scrollPosition - (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ? delta.x : delta.y));
        }

        // Immediate jump: the cell's start goes to the top (left) of the view, as far as the content allows.
        public void JumpToDataIndex(int dataIndex)
        {
            SetScrollPositionImmediately(GetScrollPositionForCellViewIndex(dataIndex, CellViewPositionEnum.Before));
        }

        public float GetScrollPositionForCellViewIndex(int cellViewIndex, CellViewPositionEnum insertPosition)
        {
            if (starts.Count == 0 || cellViewIndex <= 0 && insertPosition == CellViewPositionEnum.Before)
                return 0f;
            int i = Mathf.Clamp(cellViewIndex, 0, starts.Count - 1);
            return insertPosition == CellViewPositionEnum.Before ? starts[i] : starts[i] + sizes[i];
        }

        // The cell whose span holds the content position (the nearest one outside the cells).
        public int GetCellViewIndexAtPosition(float position)
        {
            for (int i = 0; i < starts.Count; i++)
            {
                if (position < starts[i] + sizes[i])
                    return i;
            }
            return starts.Count - 1;
        }

        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex) => activeCells.Find(c => c.dataIndex == dataIndex);

        // A recycled view with the prefab's cellIdentifier, or a new copy of the prefab.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = recycledCells.Find(c => c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cell != null)
            {
                recycledCells.Remove(cell);
                return cell;
            }
            cell = Instantiate(cellPrefab.gameObject, Container).GetComponent<EnhancedScrollerCellView>();
            cell.transform.localPosition = Vector3.zero;
            return cell;
        }

        // Keeps a view for each cell in [scroll position, scroll position + view size]; the rest are recycled.
        void RefreshActive()
        {
            if (starts.Count == 0)
            {
                StartCellViewIndex = EndCellViewIndex = 0;
                return;
            }
            StartCellViewIndex = GetCellViewIndexAtPosition(scrollPosition);
            EndCellViewIndex = GetCellViewIndexAtPosition(scrollPosition + ViewportSize);
            foreach (var cell in activeCells.ToArray())
            {
                if (cell.cellIndex < StartCellViewIndex || cell.cellIndex > EndCellViewIndex)
                    Recycle(cell);
            }
            for (int i = StartCellViewIndex; i <= EndCellViewIndex; i++)
            {
                if (activeCells.Exists(c => c.cellIndex == i))
                    continue;
                var cell = Delegate.GetCellView(this, i, i);
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                cell.transform.SetParent(Container, false);
                cell.transform.localScale = Vector3.one;
                Place((RectTransform)cell.transform, i);
                activeCells.Add(cell);
            }
            activeCells.Sort((a, b) => a.cellIndex.CompareTo(b.cellIndex));
            for (int i = 0; i < activeCells.Count; i++)
                activeCells[i].transform.SetSiblingIndex(i);
        }

        // Where a layout group puts the cell: from the container's top-left corner, at the cell's offset and size.
        void Place(RectTransform rt, int i)
        {
            var padding = Container.GetComponent<HorizontalOrVerticalLayoutGroup>().padding;
            rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
            var size = rt.sizeDelta;
            if (Vertical)
            {
                rt.sizeDelta = new Vector2(size.x, sizes[i]);
                rt.anchoredPosition = new Vector2(padding.left + rt.pivot.x * size.x, -(starts[i] + (1f - rt.pivot.y) * sizes[i]));
            }
            else
            {
                rt.sizeDelta = new Vector2(sizes[i], size.y);
                rt.anchoredPosition = new Vector2(starts[i] + rt.pivot.x * sizes[i], -(padding.top + (1f - rt.pivot.y) * size.y));
            }
        }

        void Recycle(EnhancedScrollerCellView cell)
        {
            activeCells.Remove(cell);
            recycledCells.Add(cell);
            cell.transform.SetParent(recycledContainer, false);
            cell.dataIndex = 0;
            cell.cellIndex = 0;
            cell.active = false;
        }
    }
}
