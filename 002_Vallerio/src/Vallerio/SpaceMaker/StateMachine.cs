/*
 * Base for placed objects that move through Idle, Focus and Edit states held in a Context each
 * subclass supplies. OnEnable picks the initial state once and configures every state on each
 * enable. Update and LateUpdate then hand the current state to FocusComposer, EditComposer or
 * StateComposer according to its type. ChangeState runs OnExit, swaps the state and runs OnEnter,
 * and pointer events go to StateComposer. While the broker's play-animation flag is on, enter,
 * exit and pointer handling are skipped. It also names copies uniquely among siblings and reports
 * editing through IsEditing.
 */
using System;
using System.Text.RegularExpressions;
using Vallerio.SpaceMaker.Authoring;

using UnityEngine;



using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using Vallerio.SpaceMaker.RedoUndo;
using UniRx;
using Cysharp.Threading.Tasks;

namespace Vallerio.SpaceMaker
{
    public abstract class StateMachine : InjectorBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler,
        IBeginDragHandler, IEndDragHandler
    {
        protected bool isStudioInteractable = true;
        protected Canvas canvas;

        /// <summary>
        /// Inspector-visible flags; IsEditing returns true while any of them is set.
        /// </summary>
        [DisplayWithoutEdit]
        public bool isPropertyViewSelected;
        [DisplayWithoutEdit]
        public bool isGizmoDragging;
        [DisplayWithoutEdit]
        public bool isColorPickerOpened;
        [DisplayWithoutEdit]
        public bool isToggleClicked;
        [DisplayWithoutEdit]
        public bool isDropdownValueChanged;

        /// <summary>
        /// Subclasses name their machine type and provide the Context that holds their states.
        /// </summary>
        public abstract MachineType Type { get; }
        protected abstract Context Context { get; }

        /// <summary>
        /// Resolved again from this game object on every access.
        /// </summary>
        protected IStateBroker StateBroker => UniversalStateBroker.Instance(gameObject);
        /// <summary>
        /// Null until the first OnEnable; after that only ChangeState replaces it.
        /// </summary>
        protected BaseState CurrentState { get; private set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
            // The initial state is picked only once, so disabling and re-enabling keeps the
            // current state, while every state is configured with this game object on each enable.
            if (CurrentState == null)
                CurrentState = GetInitialState();
            
            foreach (var state in this.Context.GetValues())
            {
                state.Config(gameObject);
            }
        }

        // when default is NOT IdleState
        protected virtual BaseState GetInitialState()
        {
            return this.Context.Find(StateType.Idle);
        }

        protected virtual void Update()
        {
            // Focus and Edit go to their own composers with the state cast to its concrete type.
            // Any other type goes to StateComposer, and a null state does nothing.
            switch (CurrentState?.Type)
            {
                case StateType.Focus:
                    FocusComposer.UpdateLogic(CurrentState as FocusState, this);
                    break;
                case StateType.Edit:
                    EditComposer.UpdateLogic(CurrentState as EditState, this);
                    break;
                default:
                    if (CurrentState == null)
                        return;
                    StateComposer.UpdateLogic(CurrentState, this);
                    break;
            }
        }

        protected virtual void LateUpdate()
        {
            // StateComposer.UpdatePhysics runs first for any current state, then the switch adds
            // the composer for the state's type.
            if (CurrentState == null)
                return;
            StateComposer.UpdatePhysics(CurrentState, this);

            switch (CurrentState?.Type)
            {
                case StateType.Focus:
                    FocusComposer.UpdatePhysics(CurrentState as FocusState, this);
                    break;
                case StateType.Edit:
                    EditComposer.UpdatePhysics(CurrentState as EditState, this);
                    break;
                default:
                    StateComposer.UpdatePhysics(CurrentState, this);
                    break;
            }
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void VarientConfig() // Config per type of StateMachine
        {
        }

        /// <summary>
        /// Selecting from outside moves to Focus, or calls OnAgain if the machine is already
        /// focused.
        /// </summary>
        public virtual void ForceSelected()
        {
            ChangeState(StateType.Focus);
        }

        public void SelfDestroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Requesting the current type again calls OnAgain instead of re-entering. Otherwise OnExit
        /// sees the old state and OnEnter the new one, so the swap must stay between them. The swap
        /// also happens during play animation, when both hooks return early, so the state changes
        /// without its enter or exit logic.
        /// </summary>
        public void ChangeState(StateType type, PointerEventData eventData = null)
        {
            if (CurrentState?.Type == type)
            {
                OnAgain(eventData);
            }
            else
            {
                OnExit(eventData);
                CurrentState = Context.Find(type);
                OnEnter(eventData);
            }
        }

        protected virtual void OnAgain(PointerEventData eventData = null)
        {
        }

        protected virtual void OnEnter(PointerEventData eventData = null)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (CurrentState?.Type)
            {
                case StateType.Focus:
                    FocusComposer.Enter(CurrentState as FocusState, this, eventData);
                    break;
                case StateType.Edit:
                    EditComposer.Enter(CurrentState as EditState, this, eventData);
                    break;
                default:
                    if (CurrentState == null)
                        return;
                    StateComposer.Enter(CurrentState, this, eventData);
                    break;
            }
        }

        protected virtual void OnExit(PointerEventData eventData = null)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (CurrentState?.Type)
            {
                case StateType.Focus:
                    FocusComposer.Exit(CurrentState as FocusState, this, eventData);
                    break;
                case StateType.Edit:
                    EditComposer.Exit(CurrentState as EditState, this, eventData);
                    break;
                default:
                    if (CurrentState == null)
                        return;
                    StateComposer.Exit(CurrentState, this, eventData);
                    break;
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            if (CurrentState == null)
                return;
            StateComposer.OnPointerEnter(CurrentState, this, eventData);
        }

        /// <summary>
        /// Only a left click reaches StateComposer; other buttons are ignored.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    if (CurrentState == null)
                        return;
                    StateComposer.OnPointerClick(CurrentState, this, eventData);
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Not part of any event-system interface this class declares, so it runs only when called
        /// directly; here it only checks play animation.
        /// </summary>
        public virtual void OnPointerDoubleClick(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
                default:
                    break;
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            if (CurrentState == null)
                return;
            StateComposer.OnPointerExit(CurrentState, this, eventData);
        }

        /// <summary>
        /// The drag handlers in this base only check play animation and switch on the button
        /// without acting.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        /// <summary>
        /// The class does not declare IPointerDownHandler or IPointerUpHandler, so the event system
        /// calls this method and OnPointerUp only on a subclass that implements those interfaces.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (StateBroker.IsPlayAnimation.Value)
                return;
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    break;
                case PointerEventData.InputButton.Right:
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
            }
        }

        /// <summary>
        /// Asks StateComposer to clear the current state, tagged with the request's source; nothing
        /// happens before a state exists.
        /// </summary>
        public void StateClear(CommandSource source = CommandSource.SelfEvent)
        {
            if (CurrentState == null)
                return;
            StateComposer.ClearState(CurrentState, this, source);
        }

        /// <summary>
        /// Registers this machine with the broker under its game object's instance id.
        /// </summary>
        public void OnEnterFocus() => StateBroker.Ensure(this.gameObject.GetInstanceID(), this);

        public void OnExitFocus()
        {
        }

        /// <summary>
        /// Builds a name that is unique among siblings. Every "(digits)" group is removed to get
        /// the base name. Then each PlacedAsset child of parent, or of this object's own parent
        /// when none is given, whose stripped name matches raises the suffix: a plain match counts
        /// as 1 and a match with "(n)" counts as n+1. This object counts too when it is among those
        /// children. With siblings "Chair" and "Chair(2)", the result is "Chair(3)"; with no
        /// matches, the bare base name is returned.
        /// </summary>
        public string GetUniqueObjectNameFromParent(UnityEngine.Transform parent = null)
        {
            var name = gameObject.name;

            var findRegex = @"\(\d+\)";
            name = Regex.Replace(name, findRegex, "");

            int maxAppendNum = 0;
            foreach (UnityEngine.Transform child in parent == null ? gameObject.transform.parent : parent)
            {
                if (child.TryGetComponent(out PlacedAsset asset))
                {
                    if (!Regex.Replace(asset.name, findRegex, "").Equals(name)) continue;

                    if (maxAppendNum == 0)
                    {
                        maxAppendNum = 1;
                    }

                    // Only the first parenthesized number in a name is read.
                    var regex = Regex.Match(asset.name, @"\((\d+)\)");
                    if (regex.Success && regex.Groups != null && regex.Groups.Count > 0)
                    {
                        int appendNum = int.Parse(regex.Groups[1].Value);
                        appendNum++;

                        if (appendNum > maxAppendNum)
                        {
                            maxAppendNum = appendNum;
                        }
                    }
                }
            }

            var parenthesized = maxAppendNum == 0 ? "" : string.Format("{0}", maxAppendNum);
            if (!string.IsNullOrEmpty(parenthesized))
            {
                return $"{name}({parenthesized})";
            }

            return name;
        }

        public virtual GameObject CopyAndPaste()
        {
            // The clone shares the original's parent, so it is among the siblings that
            // GetUniqueObjectNameFromParent checks. Its Unity-assigned name ends in "(Clone)",
            // which the digit pattern does not strip.
            var clone = Instantiate(gameObject, gameObject.transform.parent);
            var asset = clone.GetComponent<PlacedAsset>();
            asset.ReplaceMaterialOnClone();
            asset.ChangeName(GetUniqueObjectNameFromParent());
            // Offsets the clone by up to one unit along its own x and y axes, since Translate
            // defaults to self space, and leaves z unchanged.
            clone.transform.Translate(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f));
            // Focus goes to the original machine, not to the clone.
            ChangeState(StateType.Focus);

            return clone;
        }

        /// <summary>
        /// Called through StateMachineAction; empty here, so undo entries for a machine without an
        /// override change nothing.
        /// </summary>
        public virtual void Redo()
        {
        }

        public virtual void Undo()
        {
        }

        /// <summary>
        /// Any one condition counts as editing. One is the transform's hasChanged flag, which Unity
        /// sets on change and leaves set until code clears it. The others are the five flags above.
        /// </summary>
        public virtual bool IsEditing()
        {
            if (transform.hasChanged)
            {
                return true;
            }

            if (isPropertyViewSelected)
            {
                return true;
            }

            if (isGizmoDragging)
            {
                return true;
            }

            if (isColorPickerOpened)
            {
                return true;
            }

            if (isToggleClicked)
            {
                return true;
            }

            if (isDropdownValueChanged)
            {
                return true;
            }
            
            return false;
        }
    }
}
