/*
 * Keeps a group of three alignment toggles in step with a TextTracker's TextAlignmentOptions and
 * colors each toggle by whether it is on. Changes from the tracker select a toggle without firing
 * its callbacks. The SetAlign handlers send the user's choice to the tracker. Both paths end by
 * recoloring every toggle.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;

namespace Vallerio.SpaceMaker
{
    public class TextAlignBehaviour : MonoBehaviour, IPropertyTrackerBinder
    {
        [SerializeField] private ToggleGroup toggleGroup;

        private TextTracker textTracker;
        private Toggle[] alignToggles;

        public void ToBind(PropertyTracker tracker)
        {
            textTracker = tracker as TextTracker;
            // The array follows the hierarchy order of the active child toggles. CheckToggle
            // expects Left, Center and Right at indices 0, 1 and 2.
            alignToggles = toggleGroup.GetComponentsInChildren<Toggle>();

            textTracker.TextAlignmentOptions.Subscribe(align =>
            {
                CheckToggle(align);
            }).AddTo(this);
        }

        public void CheckToggle(TextAlignmentOptions align)
        {
            // Alignments other than these three select no toggle but still trigger the recolor.
            switch (align)
            {
                case TextAlignmentOptions.Left:
                    // SetIsOnWithoutNotify avoids raising the toggle's onValueChanged, so showing
                    // the tracker's value doesn't send it back to the tracker.
                    alignToggles[0].SetIsOnWithoutNotify(true);
                    break;
                case TextAlignmentOptions.Center:
                    alignToggles[1].SetIsOnWithoutNotify(true);
                    break;
                case TextAlignmentOptions.Right:
                    alignToggles[2].SetIsOnWithoutNotify(true);
                    break;
            }

            SetToggleColor();
        }

        public void SetAlignLeft(bool isOn)
        {
            // A toggle that is turning off also lands here with isOn false; in that case the
            // handler only refreshes colors.
            if (isOn)
            {
                textTracker.SetAlignFromInspector(TextAlignmentOptions.Left);
            }

            SetToggleColor();
        }

        public void SetAlignCenter(bool isOn)
        {
            if (isOn)
            {
                textTracker.SetAlignFromInspector(TextAlignmentOptions.Center);
            }

            SetToggleColor();
        }

        public void SetAlignRight(bool isOn)
        {
            if (isOn)
            {
                textTracker.SetAlignFromInspector(TextAlignmentOptions.Right);
            }

            SetToggleColor();
        }

        private void SetToggleColor()
        {
            foreach (var toggle in alignToggles)
            {
                // Each toggle needs an Image on its own GameObject. Toggles that are on get
                // CS_Primary, and the rest get CS_Gray800.
                toggle.GetComponent<Image>().color = toggle.isOn ? ColorsSO.Object.CS_Primary : ColorsSO.Object.CS_Gray800;
            }
        }
    }
}
