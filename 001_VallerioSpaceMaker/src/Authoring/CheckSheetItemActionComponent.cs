/*
 * Serializes a CheckSheetItemAction: its identity value, its check-sheet response item, and its
 * input field and status image, which are stored as instance IDs of their game objects. Process
 * restores the plain values through Solve. PostBind, enabled by NeedToBinding, later resolves the
 * two IDs against refDocument and assigns the real components. PostBind looks the action up on
 * refNode's game object, so it returns false unless Process has already put one there.
 */
using System.Xml.Serialization;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class CheckSheetItemActionComponent : BehaviourComponent
    {
        public override ComponentType ComponentType { get; } = ComponentType.CheckSheetItemAction;
        public                    long            Identity;

        public ComponentBinder<TMP_InputField> inputFieldComponentBinder = new ComponentBinder<TMP_InputField>();
        public ComponentBinder<Image>          imageComponentBinder      = new ComponentBinder<Image>();
        public CheckSheetResponseItem          CheckSheetIdentity        = new CheckSheetResponseItem();

        public override bool NeedToBinding { get; } = true;

        public override void Process(GameObject gameObject)
        {
            var component = gameObject.TryGetOrAddComponent<CheckSheetItemAction>();
            if (component)
            {
                Solve(component);
            }
        }
        public override bool PostBind(BindingType type)
        {
            var component = refNode.RefGameObject.GetComponent<CheckSheetItemAction>();
            return component && Bind(component, type);
        }
        internal CheckSheetItemActionComponent Build(CheckSheetItemAction action)
        {
            base.Build(action);

            Identity                  = action.Identity.Value;
            // The as cast yields null when the action's item is not a CheckSheetResponseItem,
            // which replaces the default instance created with the field.
            CheckSheetIdentity        = action.CheckSheetIdentity as CheckSheetResponseItem;
            
            if (action.InputField)
            {
                inputFieldComponentBinder.Build(action.InputField.gameObject.GetInstanceID());
            }

            if (action.StatusImage)
            {
                imageComponentBinder.Build(action.StatusImage.gameObject.GetInstanceID());
            }

            return this;
        }
        internal void Solve(CheckSheetItemAction action)
        {
            base.Solve(action);

            action.Identity.Value     = Identity;
            action.CheckSheetIdentity = CheckSheetIdentity;

            // action.Solve runs only after Identity and CheckSheetIdentity are assigned, so it
            // sees the restored values.
            action.Solve();
        }

        private bool Bind(CheckSheetItemAction action, BindingType type)
        {
            bool success = true;

            // Any overlap with the Component flag resolves both binders. They share one success
            // flag, which is what Bind returns.
            if ((type & BindingType.Component) != BindingType.None)
            {
                inputFieldComponentBinder.Solve(refDocument, ref success, (TMP_InputField it) =>
                {
                    action.InputField = it;
                });

                imageComponentBinder.Solve(refDocument, ref success, (Image img) =>
                {
                    action.StatusImage = img;
                });
            }

            return success;
        }
    }
}
