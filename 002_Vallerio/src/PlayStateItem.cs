/*
 * Asset pairing one PlayState mode with the icon and tooltip shown for it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayStateItem", menuName = "ScriptableObjects/PlayStateItem")]
public class PlayStateItem : ScriptableObject
{
    public PlayState playState;
    public Sprite icon;
    public string tooltip;

    public enum PlayState
    {
        Explore,
        Miniature,
        FloorPlan,
        Mesh,
        FloorSelection,
        Floor,
        Walk,
        Watch,
        Picture
    }
}
