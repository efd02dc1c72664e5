/*
 * Cycles keyboard focus through the active TMP input fields under this object with Tab. It works
 * only while one of those fields is focused. The list and the select and deselect hooks are built
 * once in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFocusShifter : MonoBehaviour
{
    private int currentIndex;
    private List<Selectable> selectables = new List<Selectable>();

    public bool isShifterEnabled;

    private void Awake()
    {
        ResetSelectables();
    }

    private void ResetSelectables()
    {
        selectables.Clear();
        // Only active Selectables that have a TMP_InputField are collected.
        foreach (Selectable child in GetComponentsInChildren<Selectable>(false))
        {
            if (child.GetComponent<TMP_InputField>())
            {
                selectables.Add(child);
            }
        }
        foreach (Selectable select in selectables)
        {
            TMP_InputField field = select.GetComponent<TMP_InputField>();

            if (field)
            {
                // isShifterEnabled is true only while one of these fields has focus.
                field.onSelect.AddListener((string _) =>
                {
                    isShifterEnabled = true;
                });
                field.onDeselect.AddListener((string _) =>
                {
                    isShifterEnabled = false;
                });
            }
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (!isShifterEnabled)
            {
                return;
            }
            ShiftFocus();
        }
    }

    private void ShiftFocus()
    {
        // The index starts at 0 and is incremented before use, so the first Tab focuses the second
        // field whichever field was focused.
        currentIndex++;

        if (selectables.Count <= currentIndex)
        {
            // With 3 fields, index 3 wraps to 0.
            currentIndex -= selectables.Count;
        }

        selectables[currentIndex].Select();
        TMP_InputField field = selectables[currentIndex].GetComponent<TMP_InputField>();

        if (field)
        {
            // The caret is placed at the end of the text.
            field.caretPosition = field.text.Length;
            IgnoreTabCharacter(field);
        }
    }

    private void IgnoreTabCharacter(TMP_InputField inputField)
    {
        char[] chars = inputField.text.ToArray();
        int length = chars.Length;

        // Only one trailing tab character is removed from the newly focused field.
        if (0 < length &&
            chars[length - 1] == '\t')
        {
            inputField.text = inputField.text.Substring(0, length - 1);
        }
    }
}
