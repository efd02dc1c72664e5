/*
 * Renders one row of an explorer tree for a linked ExplorerAsset and turns pointer input on the
 * row into selection, folding, focusing and drag-and-drop. SetExplorerModel must run first: it
 * fills and indents the row and subscribes to the asset's selection, visibility and search
 * streams, which drive colour and active state. While the left button is held, the row splits into
 * top, bottom and middle bands; a drop in a band places the dragged row's asset above, below or
 * inside this one.
 */
using System;
using DG.Tweening;
using Vallerio.SpaceMaker;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExplorerItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler, IDropHandler, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler
{
    [SerializeField] private Image background;
    [SerializeField] private TMP_Text itemName;
    [SerializeField] private RectTransform contentSet;

    [SerializeField] private Toggle foldingToggle;
    [SerializeField] private Image toggleGraphic;

    [SerializeField] private Transform topArea;

    [SerializeField] private Transform bottomArea;

    [SerializeField] private Transform top;
    [SerializeField] private Transform bottom;

    /// <summary>
    /// Mirrors the asset's IsSelected; a focused row keeps FocusedColor and ignores hover and drag
    /// feedback.
    /// </summary>
    private bool isFocus;
    private enum Area
    {
        Top,
        Bottom,
        Middle
    }

    private const int PaddingUnit = 16;

    private Color32 NormalColor;
    private Color32 HoverColor;
    private Color32 FocusedColor;

    /// <summary>
    /// Receives a y position for an insertion line, or null when no line applies.
    /// </summary>
    private Action<float?> ShowGuideLine;

    private ExplorerAsset linkedExplorerAsset;

    private void Awake()
    {
        NormalColor = ColorsSO.Object.CS_Dark;
        HoverColor = ColorsSO.Object.CS_Gray800;
        FocusedColor = ColorsSO.Object.CS_Primary;
    }

    public void SetExplorerModel(ExplorerAsset explorerAsset, Action<float?> showGuideLine)
    {
        linkedExplorerAsset = explorerAsset;
        itemName.text = explorerAsset.gameObject.name;
        // Left offset grows 16 per depth level: depth 0 is flush, depth 3 is inset 48.
        contentSet.offsetMin = new Vector2((explorerAsset.Depth) * PaddingUnit, 0);

        foldingToggle.enabled = explorerAsset.HasChild;
        toggleGraphic.enabled = explorerAsset.HasChild;
        if (explorerAsset.HasChild)
        {
            // Applies the stored fold state at once, rotating the arrow and showing or hiding the
            // children.
            OnClickFoldingToggle(!explorerAsset.IsChildClosed.Value);
            // The toggle shows that state too, so that the next click flips it (a rebuilt row starts open).
            foldingToggle.SetIsOnWithoutNotify(!explorerAsset.IsChildClosed.Value);
        }
        explorerAsset.IsSelected.Subscribe(OnFocusChangeColor).AddTo(this);
        explorerAsset.IsShow.Subscribe(Show).AddTo(this);
        explorerAsset.IsFound.Skip(1).Subscribe(ShowSearchResult).AddTo(this); // 처음 true 방지

        ShowGuideLine = showGuideLine;
    }

    private void OnFocusChangeColor(bool isFocus)
    {
        this.isFocus = isFocus;
        background.color = isFocus ? FocusedColor : NormalColor;
    }

    private void Show(bool isExpand)
    {
        gameObject.SetActive(isExpand);
    }

    /// <summary>
    /// Both visibility and search results set the active state, so the latest emission of either
    /// stream wins.
    /// </summary>
    private void ShowSearchResult(bool isFound)
    {
        gameObject.SetActive(isFound);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isFocus)
        {
            background.color = HoverColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isFocus)
        {
            background.color = NormalColor;
            ShowGuideLine?.Invoke(null);
        }
    }

    public void OnDoubleClick()
    {
        linkedExplorerAsset?.FocusAssetOnDoubleClick();
    }

    // The second click of a double click (within the EventSystem's click time) is the double click.
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 2)
        {
            OnDoubleClick();
        }
    }

    public void OnClickFoldingToggle(bool showChild)
    {
        // DORotate with duration 0 turns the arrow at once: 0 degrees when open, 90 on z when
        // closed.
        toggleGraphic.transform.DORotate(showChild ? Vector3.zero : new Vector3(0,0,90), 0);
        linkedExplorerAsset.ShowChildren(showChild);
    }

    public void DestroyProcess()
    {
        // Destroy takes effect at the end of the frame, so the asset is still reachable on the
        // next line.
        Destroy(gameObject);
        linkedExplorerAsset?.DestroyObject();
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        // Feedback shows only while the left button is held over an unfocused row.
        if (Input.GetMouseButton(0) && !isFocus)
        {
            switch (GetMousePointerArea(eventData.position))
            {
                case Area.Top:
                    background.color = NormalColor;
                    ShowGuideLine?.Invoke(top.position.y);
                    break;
                case Area.Bottom:
                    background.color = NormalColor;
                    ShowGuideLine?.Invoke(bottom.position.y);
                    break;
                // Middle means dropping as a child, so the row highlights and no line is shown.
                case Area.Middle:
                    background.color = HoverColor;
                    ShowGuideLine?.Invoke(null);
                    break;
            }
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // The dragged row is taken from the EventSystem's selected object; a drop from anything
        // without an ExplorerItem is ignored.
        var selectedObject = eventData.selectedObject?.GetComponent<ExplorerItem>();
        if (selectedObject != null)
        {
            var selectedAsset = selectedObject.linkedExplorerAsset;
            switch (GetMousePointerArea(eventData.position))
            {
                case Area.Top:
                    linkedExplorerAsset.PlaceAbove(selectedAsset);
                    break;
                case Area.Bottom:
                    linkedExplorerAsset.PlaceBelow(selectedAsset);
                    break;
                case Area.Middle:
                    linkedExplorerAsset.PlaceToChildren(selectedAsset);
                    break;
            }
        }
    }

    private Area GetMousePointerArea(Vector2 mousePoint)
    {
        // Top is tested first, so a point inside both bands counts as Top. Example: topArea at y
        // 500, bottomArea at 480, pointer at 490 gives Middle.
        if (mousePoint.y >=topArea.position.y)
        {
            return Area.Top;
        }
        else if (mousePoint.y <= bottomArea.position.y)
        {
            return Area.Bottom;
        }
        else
        {
            return Area.Middle;
        }

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        ShowGuideLine?.Invoke(null);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        linkedExplorerAsset.SelectAssetOnClick();
    }
}
