/*
 * Forwards one input field's text to valueOnEndEdit when editing ends; WriteValue sets the shown
 * text.
 */
using UnityEngine;
using UnityEngine.Events;

using TMPro;

public class SinglePropertyItem : MonoBehaviour
{
    [SerializeField] private TMP_InputField value;
    [SerializeField] private UnityEvent<string> valueOnEndEdit;

    private void Start()
    {
        value.onEndEdit.AddListener(valueOnEndEdit.Invoke);
    }

    public void WriteValue(string s)
    {
        value.text = s;
    }
}
