/*
 * Holds the app's palette as Color32 fields on a ScriptableObject asset created from the asset
 * menu. Object returns the base class's shared Instance cast to this type, which is null if that
 * instance is of another type. The initializers are only defaults; values saved on the asset
 * override them.
 */
using Unicommon.Swatches;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ColorsSO", menuName = "ScriptableObjects/ColorsSO", order = 2)]
public class ColorsSO : AppColorsSO  {

    /// <summary>
    /// new hides the base Object property so callers get the typed instance without casting.
    /// </summary>
    public static new ColorsSO Object => Instance as ColorsSO;

    //Color성격의 변수는 Color32로, 아래 예시에서는 RGBA (0,117,255,255) 를 의미합니다. 
    
    public Color32 CS_Primary = new Color32(0,117,255,255);
    public Color32 CS_Secondary = new Color32(190,220,255,255);
    public Color32 CS_White = new Color32(255,255,255,255);
    public Color32 CS_Black = new Color32(20,20,20,255);
    public Color32 CS_Dark = new Color32(30,30,30,255);

    public Color32 CS_Gray900 = new Color32(51,51,51,255);
    public Color32 CS_Gray800 = new Color32(86,88,90,255);
    public Color32 CS_Gray50 = new Color32(151,154,158,255);
    public Color32 CS_Gray10 = new Color32(215,220,225,255);
    public Color32 CS_Gray000 = new Color32(151,154,158,255);
    public Color32 Modal = new Color32(191, 191, 191, 255);
    public Color32 LabelColor_Light_Primary = new Color32(61, 61, 61, 255);
    public Color32 CS_Green = new Color32(3, 205, 3, 255);
    public Color32 CS_Red = new Color32(238, 59, 59, 255);
    
	//Mint
	public Color32 Mint_100 = new Color32(187, 244, 248, 255);
	public Color32 Mint_300 = new Color32(115, 231, 240, 255);
	public Color32 Mint_500 = new Color32(29, 217, 231, 255);
	public Color32 Mint_700 = new Color32(15, 190, 215, 255);
}
