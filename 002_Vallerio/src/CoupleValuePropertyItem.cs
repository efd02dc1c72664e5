/*
 * Pairs two input fields with two UnityEvents: finishing an edit in either field forwards its text
 * to the matching event, and WriteX and WriteY set the displayed text from outside.
 */
using UnityEngine;
using UnityEngine.Events;

using TMPro;

public class CoupleValuePropertyItem : MonoBehaviour
{
    [SerializeField] private TMP_InputField xValue;
    [SerializeField] private TMP_InputField yValue;

    [Space]
    [SerializeField] private UnityEvent<string> xValueOnEndEdit;
    [SerializeField] private UnityEvent<string> yValueOnEndEdit;

    private void Start()
    {
        xValue.onEndEdit.AddListener(xValueOnEndEdit.Invoke);
        yValue.onEndEdit.AddListener(yValueOnEndEdit.Invoke);
    }

    public void WriteX(string x)
    {
        xValue.text = x;
    }

    public void WriteY(string y)
    {
        yValue.text = y;
    }
}
