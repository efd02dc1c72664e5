/*
 * Switches panels with a row of tab buttons. buttons and targetGameObjects are parallel lists:
 * choosing index i highlights buttons[i] and shows targetGameObjects[i], and it hides the
 * previously chosen pair. Start wires each button to its index and opens the first tab.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Util;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ResourceManagerSystem.Service;

public class SubToolBoxTitleView : MonoBehaviour
{
    [SerializeField] private List<SubToolBoxTitleButton> buttons;
    [SerializeField] private List<GameObject> targetGameObjects;
    private int currentSelectedButton = 0;

    private void Start()
    {
        buttons
            .Select((value, index) => (index, value))
            .ToList()
            .ForEach(e =>
            {
                e.value.onClick.AddListener(() => { OnClickSubToolBoxTitle(e.index, e.value); });
            });

        // Because currentSelectedButton starts at 0, this first call deselects index 0 and hides
        // its panel, then selects it again. At least one button is required.
        OnClickSubToolBoxTitle(0, buttons[0]);
    }

    public void OnClickSubToolBoxTitle(int selectedButtonIndex, SubToolBoxTitleButton target)
    {
        var lastSelectedIndex = currentSelectedButton;
        buttons[lastSelectedIndex].Deselect();
        targetGameObjects[lastSelectedIndex].SetActive(false);
        currentSelectedButton = selectedButtonIndex;
        // target is expected to be buttons[selectedButtonIndex], since only the index is stored
        // for the next switch.
        target.Select();
        targetGameObjects[selectedButtonIndex].SetActive(true);
    }
}
