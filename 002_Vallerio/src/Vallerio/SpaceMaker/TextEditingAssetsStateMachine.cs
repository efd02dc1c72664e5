/*
 * Runs a text asset whose TMP input fields stay read-only and ignore raycasts, so the fields'
 * graphics are not hit by UI raycasts. SetInputFields, called from Start, rebuilds a per-field
 * record of caret and text components through VarientConfig and then switches their raycasting
 * off. Edit can be restarted in place through OnAgain. IsEditing also reports a rect resize for
 * one frame after OnRectTransformDimensionsChange.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Vallerio.SpaceMaker
{
    /// <summary>
    /// Caret and text components found under one input field, kept together so their raycasting can
    /// be switched off as a group.
    /// </summary>
    public class InputFieldContains
    {
        public TMP_SelectionCaret caret;
        public List<TextMeshProUGUI> textMeshProUGUIs = new List<TextMeshProUGUI>();
    }
    public class TextEditingAssetsStateMachine : AssetStateMachine
    {
        public override MachineType Type { get; } = MachineType.TextEditing;
        protected override Context Context { get; } = Build();

        [SerializeField]
        List<TMP_InputField> inputFields = new List<TMP_InputField>();
        /// <summary>
        /// Keyed by each input field's instance id and rebuilt from scratch by VarientConfig.
        /// </summary>
        readonly Dictionary<int, InputFieldContains> inputFieldDictionary = new Dictionary<int, InputFieldContains>();

        private bool hasRectChanged;
        private RectTransform rectTransform;
        
        /// <summary>
        /// Unlike MediaStateMachine, FocusState here is paired with Idle rather than Edit.
        /// </summary>
        private static Context Build()
        {
            Context context = new Context();
            context.AddAll(new BaseState[]
            {
                new IdleState(context, StateType.Focus),
                new FocusState(context, StateType.Idle),
                new EditState(context, StateType.Focus),
            });
            return context;
        }

        /// <summary>
        /// Replaces the list, rebuilds the dictionary, then disables raycasting on every recorded
        /// text and caret.
        /// </summary>
        public void SetInputFields(List<TMP_InputField> inputFields)
        {
            this.inputFields = inputFields;
            VarientConfig();

            foreach (var inputFieldContains in inputFieldDictionary.Values)
            {
                inputFieldContains.textMeshProUGUIs
                    .ForEach(gui => { gui.raycastTarget = false; });
                if (inputFieldContains.caret)
                {
                    inputFieldContains.caret.raycastTarget = false;
                }
            }
        }

        protected override void VarientConfig()
        {
            inputFieldDictionary.Clear();

            foreach (var inputField in inputFields)
            {
                // Carets beyond the first one found are destroyed so each field keeps a single
                // caret.
                TMP_SelectionCaret[] caret = inputField.GetComponentsInChildren<TMP_SelectionCaret>();
                if (caret.Count() > 1)
                {
                    for (int i = 1; i < caret.Count(); ++i)
                    {
                        GameObject.Destroy(caret[i].gameObject);
                    }
                }

                inputField.readOnly = true;

                InputFieldContains contains = new InputFieldContains();

                inputField.GetComponentsInChildren(contains.textMeshProUGUIs);
                contains.caret = inputField.GetComponentInChildren<TMP_SelectionCaret>();
                // A field listed twice makes Add throw, since its instance id is already a key.
                inputFieldDictionary.Add(inputField.GetInstanceID(), contains);
            }
        }

        protected override void Start()
        {
            base.Start();
            rectTransform = GetComponent<RectTransform>();
            SetInputFields(inputFields);
        }

        /// <summary>
        /// Re-entering Edit exits and re-enters EditComposer with the same state, restarting the
        /// edit; other states fall back to the base.
        /// </summary>
        protected override void OnAgain(PointerEventData eventData)
        {
            switch (CurrentState?.Type)
            {
                case StateType.Edit:
                {
                    EditState p = CurrentState as EditState;
                    EditComposer.Exit(p, this, eventData);
                    EditComposer.Enter(p, this, eventData);
                    break;
                }
                default:
                    base.OnAgain(eventData);
                    break;
            }
        }

        /// <summary>
        /// Pointer data is dropped here and in OnExit, so the base enter and exit logic always
        /// receives null.
        /// </summary>
        protected override void OnEnter(PointerEventData eventData = null)
        {
            base.OnEnter(null);
        }

        protected override void OnExit(PointerEventData eventData = null)
        {
            base.OnExit(null);
        }

        public override bool IsEditing()
        {
            if (rectTransform.hasChanged)
            {
                return true;
            }

            if (hasRectChanged)
            {
                return true;
            }
            
            return base.IsEditing();
        }

        /// <summary>
        /// Unity calls this when the rect's size changes. In play mode the flag stays set until the
        /// next frame, so IsEditing can notice the resize.
        /// </summary>
        private async void OnRectTransformDimensionsChange()
        {
            if (Application.isPlaying)
            {
                hasRectChanged = true;
                await UniTask.Yield();
                hasRectChanged = false;
            }
        }
    }
}
