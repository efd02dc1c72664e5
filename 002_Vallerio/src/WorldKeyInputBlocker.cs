/*
 * Blocks world input while any TMP input field under this object has focus. It posts false to the
 * input broker on select and true on deselect.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using VallerioUtils;

public class WorldKeyInputBlocker : MonoBehaviour
{
    private IInputBroker IInputBroker => InputBroker.Instance(gameObject);

    private List<TMP_InputField> inputFields = new List<TMP_InputField>();

    private void Start()
    {
        inputFields = GetComponentsInChildren<TMP_InputField>(true).ToList();

        foreach (var inputField in inputFields)
        {
            // The cast requires IsWorldInputEnabled to hold a LiveEvent<bool>.
            inputField.onSelect.AddListener((str) => { ((LiveEvent<bool>)IInputBroker.IsWorldInputEnabled).Post(false); });
            inputField.onDeselect.AddListener((str) => { ((LiveEvent<bool>)IInputBroker.IsWorldInputEnabled).Post(true); });
            // Focusing a field keeps its text unselected instead of selecting all of it.
            inputField.onFocusSelectAll = false;
        }
    }
}
