/*
 * Saves and restores a TextMeshPro input field. Build copies its text, font name, point size,
 * limits, content and line types, caret and selection settings and option flags. It also records,
 * by instance ID, the GameObjects of the viewport, text component, target graphic and placeholder.
 * Process adds or reuses a TMP_InputField and sets only its text. Every other setting is applied
 * in Bind, which PostBind calls because NeedToBinding is true. Bind reconnects the referenced
 * parts when the Component flag is set, looks up the font asset by name when the Resource flag is
 * set, and then applies the stored values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Graphic = UnityEngine.UI.Graphic;

namespace Vallerio.SpaceMaker.Authoring
{
	public class TMP_InputFieldComponent :SelectableComponent
	{
		public override ComponentType ComponentType { get; } = ComponentType.TMP_InputField;
		public override bool NeedToBinding { get; } = true;

		/// <summary>
		/// Each binder stores the instance ID of the GameObject holding that part; Build records an
		/// ID only when the input field has the part.
		/// </summary>
		public ComponentBinder<UnityEngine.RectTransform> textViewportBinder = new ComponentBinder<UnityEngine.RectTransform>();
		public ComponentBinder< TMP_Text> textComponentBinder = new ComponentBinder<TMP_Text>();
		public ComponentBinder<Graphic> targetGraphicBinder = new ComponentBinder<Graphic>();
		public ComponentBinder<Graphic> placeholderBinder = new ComponentBinder<Graphic>();

		public string text;

		/// <summary>
		/// Only the font asset's name is kept; Bind resolves it back through
		/// AuthoringFactorySO.FindTMP_FontAsset when the Resource flag is set.
		/// </summary>
		public string fontName;
		public float pointSize;

		public int characterLimit;
		public TMP_InputField.ContentType contentType;
		public TMP_InputField.LineType lineType;
		public int lineLimit;

		public float caretBlinkRate;
		public int caretWidth;
		public bool customCaretColor;
		public Color selectionColor;

		// Input Field Options
		public bool onFocusSelectAll;
		public bool resetOnDeActivation;
		public bool restoreOriginalTextOnEscape;
		public bool shouldHideSoftKeyboard;
		public bool shouldHideMobileInput;
		public bool readOnly;
		public bool richText;
		public bool isRichTextEditingAllowed;

		private AuthoringFactorySO AuthoringFactorySO => ScriptableSingleton<AuthoringFactorySO>.Instance;
		
		public override void Process(GameObject gameObject)
		{
			var inputField = gameObject.TryGetOrAddComponent<TMP_InputField>();
			if (inputField)
			{
				Solve(inputField);
			}
		}

		/// <summary>
		/// Returns false when the referenced GameObject has no TMP_InputField, and in that case
		/// none of the stored settings are applied.
		/// </summary>
		public override bool PostBind(BindingType type)
		{
			var inputField = refNode.RefGameObject.GetComponent<TMP_InputField>();
			if (inputField)
			{
				return Bind(inputField, type);
			}

			return false;
		}

		internal TMP_InputFieldComponent Build(TMP_InputField inputField)
		{
			base.Build(inputField);

			text = inputField.text;
			
			if (inputField.textViewport)
			{
				textViewportBinder.Build(inputField.textViewport.gameObject.GetInstanceID());
			}
			if (inputField.textComponent)
			{
				textComponentBinder.Build(inputField.textComponent.gameObject.GetInstanceID());
			}
			if (inputField.targetGraphic)
			{
				targetGraphicBinder.Build(inputField.targetGraphic.gameObject.GetInstanceID());
			}
			
			fontName = inputField.fontAsset.name;
			pointSize = inputField.pointSize;
            
			characterLimit = inputField.characterLimit;
			contentType = inputField.contentType;
			lineType = inputField.lineType;
			lineLimit = inputField.lineLimit;
			
			if (inputField.placeholder)
			{
				placeholderBinder.Build(inputField.placeholder.gameObject.GetInstanceID());
			}
			
			caretBlinkRate = inputField.caretBlinkRate;
			caretWidth = inputField.caretWidth;
			customCaretColor = inputField.customCaretColor;
			selectionColor = inputField.selectionColor;

			onFocusSelectAll = inputField.onFocusSelectAll;
			resetOnDeActivation = inputField.resetOnDeActivation;
			restoreOriginalTextOnEscape = inputField.restoreOriginalTextOnEscape;
			shouldHideSoftKeyboard = inputField.shouldHideSoftKeyboard;
			shouldHideMobileInput = inputField.shouldHideMobileInput;
			readOnly = inputField.readOnly;
			richText = inputField.richText;
			isRichTextEditingAllowed = inputField.isRichTextEditingAllowed;

			return this;
		}

		/// <summary>
		/// Only the text is set here; the remaining stored settings wait for Bind.
		/// </summary>
		internal void Solve(TMP_InputField inputField)
		{
			base.Solve(inputField);

			inputField.text = text;
		}
		
		/// <summary>
		/// Binders receive result by reference and can set it to false. The plain values are
		/// applied whatever flags are given. The placeholder binder runs after the line settings,
		/// apart from the other three binders, but under the same Component flag.
		/// </summary>
		private bool Bind(TMP_InputField inputField, BindingType type)
		{
			var result = true;
			if (type.HasFlag(BindingType.Component))
			{
				textViewportBinder.Solve(refDocument, ref result, rt =>
				{
					inputField.textViewport = rt;
				});
				textComponentBinder.Solve(refDocument, ref result, tc =>
				{
					inputField.textComponent = tc;
				});
				targetGraphicBinder.Solve(refDocument, ref result, g =>
				{
					inputField.targetGraphic = g;
				});
			}

			if (type.HasFlag(BindingType.Resource))
			{
				inputField.fontAsset = AuthoringFactorySO.FindTMP_FontAsset(fontName);
			}
			
			// The point size, limits and types below are applied regardless of the binding flags.
			inputField.pointSize = pointSize;

			inputField.characterLimit = characterLimit;
			inputField.contentType = contentType;
			inputField.lineType = lineType;
			inputField.lineLimit = lineLimit;
			
			if (type.HasFlag(BindingType.Component))
			{
				placeholderBinder.Solve(refDocument, ref result, g =>
				{
					inputField.placeholder = g;
				});
			}

			inputField.caretBlinkRate = caretBlinkRate;
			inputField.caretWidth = caretWidth;
			inputField.customCaretColor = customCaretColor;
			inputField.selectionColor = selectionColor;

			inputField.onFocusSelectAll = onFocusSelectAll;
			inputField.resetOnDeActivation = resetOnDeActivation;
			inputField.restoreOriginalTextOnEscape = restoreOriginalTextOnEscape;
			inputField.shouldHideSoftKeyboard = shouldHideSoftKeyboard;
			inputField.shouldHideMobileInput = shouldHideMobileInput;
			inputField.readOnly = readOnly;
			inputField.richText = richText;
			inputField.isRichTextEditingAllowed = isRichTextEditingAllowed;

			// Only when every binder succeeded is the field disabled and re-enabled, which runs
			// its OnDisable and OnEnable again with the new parts and settings in place.
			if (result)
			{
				inputField.enabled = false;
				inputField.enabled = true;
			}

			return result;
		}
	}
}
