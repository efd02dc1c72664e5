/*
 * Stores TextMeshPro text settings so they can be saved with a component and applied again later.
 * Build first fills the base MaskableComponent data and then copies the text and its formatting
 * from a TMP_Text. Solve applies the base data first and then writes the same fields back in the
 * same order. The font travels only as a name and is resolved through AuthoringFactorySO when
 * Solve runs.
 */
using System.Xml.Serialization;
using VallerioUtils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;


namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class TMP_TextComponent : MaskableComponent
    {
        private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;

        public string text;
        /// <summary>
        /// Only the font asset's name is saved; Solve assigns whatever FindTMP_FontAsset returns
        /// for this name.
        /// </summary>
        public string fontName;
        public FontStyles fontStyle;
        public float fontSize;
        public bool enableAutoSizing;
        public Color fontColor;
        public VertexGradient colorGradient;
        public bool overrideColorTags;
        public float characterSpacing;
        public float wordSpacing;
        public float lineSpacing;
        public float paragraphSpacing;
        public TextAlignmentOptions alignment;
        public bool enableWordWrapping;
        public TextOverflowModes overflowMode;
        public TextureMappingOptions horizontalMapping;
        public TextureMappingOptions verticalMapping;

        /// <summary>
        /// Reads tmpText.font.name, so the text must have a font assigned; returns itself so the
        /// call can be chained.
        /// </summary>
        internal TMP_TextComponent Build(TMP_Text tmpText)
        {
            base.Build(tmpText);

            text = tmpText.text;
            fontName = tmpText.font.name;
            fontStyle = tmpText.fontStyle;
            fontSize = tmpText.fontSize;
            enableAutoSizing = tmpText.enableAutoSizing;
            fontColor = tmpText.color;
            colorGradient = tmpText.colorGradient;
            overrideColorTags = tmpText.overrideColorTags;
            characterSpacing = tmpText.characterSpacing;
            wordSpacing = tmpText.wordSpacing;
            lineSpacing = tmpText.lineSpacing;
            paragraphSpacing = tmpText.paragraphSpacing;
            alignment = tmpText.alignment;
            enableWordWrapping = tmpText.enableWordWrapping;
            overflowMode = tmpText.overflowMode;
            horizontalMapping = tmpText.horizontalMapping;
            verticalMapping = tmpText.verticalMapping;

            return this;
        }

        /// <summary>
        /// Base fields are applied before the text settings.
        /// </summary>
        internal void Solve(TMP_Text tmpText)
        {
            base.Solve(tmpText);

            tmpText.text = text;
            tmpText.font = AuthoringFactorySO.FindTMP_FontAsset(fontName);
            tmpText.fontStyle = fontStyle;
            tmpText.fontSize = fontSize;
            tmpText.enableAutoSizing = enableAutoSizing;
            tmpText.color = fontColor;
            tmpText.colorGradient = colorGradient;
            tmpText.overrideColorTags = overrideColorTags;
            tmpText.characterSpacing = characterSpacing;
            tmpText.wordSpacing = wordSpacing;
            tmpText.lineSpacing = lineSpacing;
            tmpText.paragraphSpacing = paragraphSpacing;
            tmpText.alignment = alignment;
            tmpText.enableWordWrapping = enableWordWrapping;
            tmpText.overflowMode = overflowMode;
            tmpText.horizontalMapping = horizontalMapping;
            tmpText.verticalMapping = verticalMapping;
        }
    }
}
