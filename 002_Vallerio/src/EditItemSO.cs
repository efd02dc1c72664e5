/*
 * Asset describing one edit tool: its EditType, button icon and tooltip, plus the prefabs its
 * slides, item and options use.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EditItemSO", menuName = "ScriptableObjects/EditItemSO")]
public class EditItemSO : ScriptableObject
{
    public EditType type;
    public Sprite buttonIcon;
    public string tooltipText;
    public GameObject editSlideObj;
    public GameObject listSlideObj;
    public GameObject itemPrefab;
    public GameObject editOptionsObj;
}
