/*
 * Maps in both directions between integer indexes and the two TMP font assets assigned in the
 * inspector, using StudioFontAsset's order, and maps TMP FontStyles to StudioFontStyle indexes.
 * Unmatched values give null or -1. The indexes are the enum positions 0 and 1, so reordering
 * either enum changes what each index selects.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "FontSO", menuName = "ScriptableObjects/FontSO")]
public class FontSO : ScriptableObject
{
    public TMP_FontAsset pretendard;
    public TMP_FontAsset notoSerifKR;

    public enum StudioFontStyle
    {
        Regular,
        Bold,
    }

    public enum StudioFontAsset
    {
        Pretendard,
        NotoSerifKR,
    }

    public TMP_FontAsset GetFontAsset(int index)
    {
        return index switch
        {
            (int)StudioFontAsset.Pretendard => pretendard,
            (int)StudioFontAsset.NotoSerifKR => notoSerifKR,
            _ => null
        };
    }
    
    /// <summary>
    /// Compares by Unity object equality, so a font in neither field gives -1, while null matches a
    /// field left unassigned.
    /// </summary>
    public int GetFontIndex(TMP_FontAsset fontAsset)
    {
        if (fontAsset == pretendard)
        {
            return (int)StudioFontAsset.Pretendard;
        }else if (fontAsset == notoSerifKR)
        {
            return (int)StudioFontAsset.NotoSerifKR;
        }

        return -1;
    }
    
    /// <summary>
    /// Only exactly Normal or exactly Bold map; combined flags such as Bold | Italic give -1.
    /// </summary>
    public int GetFontStyleIndex(FontStyles fontStyle)
    {
        return fontStyle switch
        {
            FontStyles.Normal => (int)StudioFontStyle.Regular,
            FontStyles.Bold => (int)StudioFontStyle.Bold,
            _ => -1
        };
    }
}
