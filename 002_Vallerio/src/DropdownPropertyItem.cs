/*
 * Fills a dropdown's options from an enum type, using either member names or Description
 * attributes. It also relays the selected index of the value dropdown to valueOnSelect.
 */
using System;
using System.ComponentModel;

using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class DropdownPropertyItem : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown value;
    [SerializeField] private UnityEvent<int> valueOnSelect;
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private bool useAlias = false;

    private void Start()
    {
        value.onValueChanged.AddListener(valueOnSelect.Invoke);
    }

    public void ConfigDropdownWithType(Type t)
    {
        // A non-enum type returns before the options are cleared, so the existing list stays as it
        // is.
        if (!t.IsEnum)
            return;

        dropdown.options.Clear();

        if (useAlias)
        {
            // Members without a Description attribute are skipped. Option indices therefore count
            // only the described members, not the enum's numeric values.
            var fields = t.GetFields();
            foreach (var field in fields)
            {
                var attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (attr != null)
                {
                    TMP_Dropdown.OptionData data = new()
                    {
                        text = attr.Description
                    };

                    dropdown.options.Add(data);
                }
            }
        }
        else
        {
            var names = Enum.GetNames(t);
            foreach (var value in names)
            {
                TMP_Dropdown.OptionData data = new()
                {
                    text = value
                };

                dropdown.options.Add(data);
            }
        }
    }

    public void WriteValue(int s)
    {
        // Sets the index without firing valueOnSelect, so a write from code does not echo back.
        value.SetValueWithoutNotify(s);
    }
}
