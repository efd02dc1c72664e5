/*
 * Two UI components for editing a color. ColorPropertyItem shows a swatch and a six-digit hex
 * field, and clicking the swatch opens a ColorPickerPopup. The popup is created once under the
 * nearest parent Canvas and then reused. Each opening rewires the popup's change and close
 * callbacks, so picker changes leave through OnValueChangedColorPicker and hex edits leave through
 * ValueOnEndEdit. WriteColor is the way back in: it updates both the swatch and the text from a
 * color.
 */
using System;

using HSVPicker;

using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorPickerPopup : MonoBehaviour
{
    [SerializeField] private ColorPicker colorPicker;
    [SerializeField] private Button backgroundButton;

    public Action<Color> OnChangedColor;
    [HideInInspector] public UnityAction OnCloseColorPicker;

    /// <summary>
    /// Picker changes go to whatever OnChangedColor holds at that moment. Clicking the background
    /// hides the popup first and then runs the close callback.
    /// </summary>
    protected void Awake()
    {
        colorPicker.onValueChanged.AddListener(OnColorChange);
        backgroundButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            OnCloseColorPicker?.Invoke();
        });
    }

    private void OnDestroy()
    {
        colorPicker.onValueChanged?.RemoveListener(OnColorChange);
        backgroundButton.onClick.RemoveAllListeners();
    }

    public void Show(Color color)
    {
        gameObject.SetActive(true);
        colorPicker.CurrentColor = color;
    }

    private void OnColorChange(Color color)
    {
        OnChangedColor?.Invoke(color);
    }

    public void SetPosition(Vector3 pos)
    {
        colorPicker.transform.position = pos;
    }
}

public class ColorPropertyItem : MonoBehaviour
{
    [SerializeField] private TMP_InputField colorValue;
    [SerializeField] private Image colorDisplay;

    [SerializeField] private GameObject colorPickerPrefab;
    [SerializeField] private Transform colorPickerPoint;

    [Space]
    [SerializeField] private UnityEvent<string> ValueOnEndEdit;
    [SerializeField] private UnityEvent<Color> OnValueChangedColorPicker;

    private UnityAction OnOpenColorPicker;
    private UnityAction OnCloseColorPicker;

    private ColorPickerPopup colorPickerPopup;

    private void Start()
    {
        colorValue.onEndEdit.AddListener(ValueOnEndEdit.Invoke);
        colorValue.onValueChanged.AddListener(ToUpper);
        colorDisplay.GetComponent<Button>().onClick.AddListener(ShowColorPicker);
    }

    public void WriteColor(Color value)
    {
        colorDisplay.color = value;
        // Color32 holds bytes from 0 to 255, and alpha is never written to the text. So Color(1,
        // 0, 0.2) becomes (255, 0, 51) and the text "FF0033".
        Color32 color = value;
        string hexColor = String.Format("{0:X2}{1:X2}{2:X2}", color.r, color.g, color.b);
        colorValue.text = hexColor;
    }

    private void ToUpper(string hex)
    {
        // Runs on every edit, so typed "ff0033" is shown as "FF0033" before ValueOnEndEdit
        // receives it.
        colorValue.text = hex.ToUpper();
    }

    private void ShowColorPicker()
    {
        OnOpenColorPicker?.Invoke();

        if (colorPickerPopup == null)
        {
            // Created only on the first open, as a child of the nearest parent Canvas; later opens
            // reuse the same instance.
            colorPickerPopup = Instantiate(colorPickerPrefab, GetComponentInParent<Canvas>().transform).GetComponent<ColorPickerPopup>();
        }
        colorPickerPopup.SetPosition(colorPickerPoint.position);
        // Reassigned on every open, so the popup reports to the item that opened it most recently.
        colorPickerPopup.OnChangedColor = (newColor) =>
        {
            OnValueChangedColorPicker.Invoke(newColor);
        };
        colorPickerPopup.OnCloseColorPicker = OnCloseColorPicker;
        colorPickerPopup.Show(colorDisplay.color);
    }

    /// <summary>
    /// Both callbacks are only stored here. The open callback runs at the start of ShowColorPicker,
    /// and the close callback is handed to the popup's background button.
    /// </summary>
    public void BindColorPickerOpenEvent(UnityAction openEvent, UnityAction closeEvent)
    {
        this.OnOpenColorPicker = openEvent;
        this.OnCloseColorPicker = closeEvent;
    }
}
