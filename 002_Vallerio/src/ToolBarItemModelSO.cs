/*
 * Holds the toolbar's item lists, one per section, plus a fixed icon per toolbar slot, and hands
 * them out by index. The section enum's numeric value doubles as the toolbar index, so
 * ToolBarItemModel maps index 0 to the text list, 1 to the button list, and so on.
 * ItemSectionCount tracks how many sections are shown and drops by one while the custom section is
 * switched off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 전담 모델
/// - 데이터
/// - 하위 데이터
/// </summary>
[Serializable]
public class ToolBarItemModel
{
    public Sprite sprite;
    public string title;
    private int toolBarIndex;

    public int ToolBarIndex => toolBarIndex;

    private int toolBarItemIndex;

    public int ToolBarItemIndex => toolBarItemIndex;

    public void SetToolBarIndex(int toolBarIndex, int toolBarItemIndex)
    {
        this.toolBarIndex = toolBarIndex;
        this.toolBarItemIndex = toolBarItemIndex;
    }

    public ToolBarItemModel(Sprite sprite, string title, int toolBarIndex, int toolBarItemIndex)
    {
        this.sprite = sprite;
        this.title = title;
        this.toolBarIndex = toolBarIndex;
        this.toolBarItemIndex = toolBarItemIndex;
    }
}

/// 툴바 버튼 눌렀을 때 이미지와 하위 에셋들
/// 전담 서포터
[CreateAssetMenu(fileName = "ToolBarItemModelSO", menuName = "ScriptableObjects/ToolBarItemModelSO", order = 2)]
public class ToolBarItemModelSO : ScriptableObject
{
    public float ToolBarButtonWidth => 65f; // 툴바 간격
    public int ItemSectionCount => itemSectionCount;
    private int itemSectionCount;
    private bool isNotUseCustom;
    
    public enum ItemSectionName
    {
        Text,
        Button,
        Figure,
        lineArrow,
        Symbol,
        Media,
        Custom,
        Unknown
    }

    [SerializeField] private List<ToolBarItemModel> text;
    [SerializeField] private List<ToolBarItemModel> button;
    [SerializeField] private List<ToolBarItemModel> figure;
    [SerializeField] private List<ToolBarItemModel> lineArrow;
    [SerializeField] private List<ToolBarItemModel> symbol;
    [SerializeField] private List<ToolBarItemModel> media;
    [SerializeField] private List<ToolBarItemModel> custom;
    [SerializeField] private List<Sprite> staticToolBarImage;

    private void OnEnable()
    {
        // Counts every section except Unknown: eight enum values less one gives 7. This runs
        // whenever the asset is enabled, which also resets the custom flag.
        itemSectionCount = Enum.GetValues(typeof(ItemSectionName)).Length - 1;
        isNotUseCustom = false;
    }

    public void NotUseCustom()
    {
        // The flag stops repeated calls from subtracting again, so after OnEnable the count moves
        // only between 7 and 6.
        if (!isNotUseCustom) {
            isNotUseCustom = true;
            itemSectionCount--;
        }
    }

    public void UseCustom()
    {
        if (isNotUseCustom) {
            isNotUseCustom = false;
            itemSectionCount++;
        }
    }

    // 아이콘
    public Sprite StaticToolBarImage(int toolBarIndex)
    {
        // A toolbar index outside the list throws ArgumentOutOfRangeException.
        return staticToolBarImage[toolBarIndex];
    }

    // 어느 섹션이냐에 따라
    public List<ToolBarItemModel> ToolBarItemModel(int toolBarIndex)
    {
        // The cast never fails, so Unknown or any out-of-range index falls to the default arm and
        // returns null. Callers must handle that null.
        ItemSectionName sectionName = ((ItemSectionName)toolBarIndex);
        List<ToolBarItemModel> model = sectionName switch
        {
            ItemSectionName.Text => this.text,
            ItemSectionName.Button => this.button,
            ItemSectionName.Figure => this.figure,
            ItemSectionName.lineArrow => this.lineArrow,
            ItemSectionName.Symbol => this.symbol,
            ItemSectionName.Media => this.media,
            ItemSectionName.Custom => this.custom,
            _ => null // 지원하지 않는 타입
        };
        
        return model;
    }

    // 인덱스에 따라 해당 ItemSectionName 반환
    public ItemSectionName ToolBarSectionName(int sectionIndex) {
        try {
            // The index is written as a decimal string and parsed, so Enum.TryParse reads it as a
            // numeric enum value; for example, 2 becomes Figure.
            Enum.TryParse(string.Format("{0}", sectionIndex), out ItemSectionName itemSection);
            return itemSection;
        } catch (Exception) {
            return ItemSectionName.Unknown;
        }
    }
}
