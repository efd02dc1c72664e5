/*
 * Relays three input fields to three UnityEvents. After every end of edit and every write from
 * code, each field's text-area children are re-aligned. Listeners are added in OnEnable and
 * cleared in OnDisable, so repeated enabling does not stack relays.
 */
using UnityEngine;
using UnityEngine.Events;

using TMPro;

public class TriValuePropertyItem : MonoBehaviour
{
    [SerializeField] private TMP_InputField xValue;
    [SerializeField] private TMP_InputField yValue;
    [SerializeField] private TMP_InputField zValue;

    [Space]
    [SerializeField] private UnityEvent<string> xValueOnEndEdit;
    [SerializeField] private UnityEvent<string> yValueOnEndEdit;
    [SerializeField] private UnityEvent<string> zValueOnEndEdit;

    private void OnEnable()
    {
        xValue.onEndEdit.AddListener(value =>
        {
            // The layout fix runs before the text is forwarded to the event.
            RearrangeCaretPosition(xValue);
            xValueOnEndEdit.Invoke(value);
        });
        yValue.onEndEdit.AddListener(value =>
        {
            RearrangeCaretPosition(yValue);
            yValueOnEndEdit.Invoke(value);
        });
        zValue.onEndEdit.AddListener(value =>
        {
            RearrangeCaretPosition(zValue);
            zValueOnEndEdit.Invoke(value);
        });
    }

    public void WriteX(string x)
    {
        xValue.text = x;
        RearrangeCaretPosition(xValue);
    }

    public void WriteY(string y)
    {
        yValue.text = y;
        RearrangeCaretPosition(yValue);
    }

    public void WriteZ(string z)
    {
        zValue.text = z;
        RearrangeCaretPosition(zValue);
    }

    private void OnDisable()
    {
        // RemoveAllListeners drops runtime listeners, including any added outside this class, but
        // not persistent ones set in the Inspector.
        xValue.onEndEdit.RemoveAllListeners();
        yValue.onEndEdit.RemoveAllListeners();
        zValue.onEndEdit.RemoveAllListeners();
    }

    // 이벤트 강제로 호출하면 커서가 앞으로 이동하기 때문에 fixed
    private void RearrangeCaretPosition(TMP_InputField inputfield)
    {
        // Zeroes both offsets of the viewport's first two children so they stretch to the
        // viewport's edges. The viewport needs at least two children, or GetChild throws.
        inputfield.textViewport.GetChild(0).GetComponent<RectTransform>().offsetMax = Vector2.zero;
        inputfield.textViewport.GetChild(0).GetComponent<RectTransform>().offsetMin = Vector2.zero;
        inputfield.textViewport.GetChild(1).GetComponent<RectTransform>().offsetMax = Vector2.zero;
        inputfield.textViewport.GetChild(1).GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }
}
