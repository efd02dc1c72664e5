/*
 * Relays changes of a UI toggle to an inspector-assigned bool event and lets other code set the
 * toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CheckboxPropertyItem : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    private UnityEvent<bool> valueOnTick;

    private void Start()
    { 
        this.toggle.onValueChanged.AddListener(valueOnTick.Invoke);
    }

    public void WriteValue(bool b)
    { 
        this.toggle.isOn = b;
    }
}
