/*
 * Form for grid settings. Awake fills the six input fields with defaults and hooks up the create
 * button. CreateGrid parses the fields into a GridInformation and hands it to OnCreateGridObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GridCreatorUI : MonoBehaviour
{
    internal System.Action<GridInformation> OnCreateGridObject;

    [SerializeField]
    private TMP_InputField widthInputField;

    [SerializeField]
    private TMP_InputField heightInputField;

    [SerializeField]
    private TMP_InputField cellSizeInputField;

    [SerializeField]
    private TMP_InputField originPositionXInputField;

    [SerializeField]
    private TMP_InputField originPositionYInputField;

    [SerializeField]
    private TMP_InputField originPositionZInputField;

    [SerializeField]
    private Button createBtn;

    private const int DEFAULT_WIDTH = 10;
    private const int DEFAULT_HEIGHT = 10;
    private const float DEFAULT_CELLSIZE = 1.0f;
    private const float DEFAULT_X = 0f;
    private const float DEFAULT_Y = 0f;
    private const float DEFAULT_Z = 0f;

    void Awake()
    {
        widthInputField.text = DEFAULT_WIDTH.ToString();
        heightInputField.text = DEFAULT_HEIGHT.ToString();
        // The defaults are written in the current culture, which is also the culture
        // float.TryParse reads them back with, so they round-trip.
        cellSizeInputField.text = DEFAULT_CELLSIZE.ToString();
        originPositionXInputField.text = DEFAULT_X.ToString();
        originPositionYInputField.text = DEFAULT_Y.ToString();
        originPositionZInputField.text = DEFAULT_Z.ToString();

        createBtn.onClick.AddListener(CreateGrid);
    }

    void CreateGrid()
    {
        int width = 0;
        // TryParse sets the out value to 0 when parsing fails. Empty or non-numeric text, or a
        // decimal such as "2.5" in an int field, therefore becomes 0 rather than an error.
        int.TryParse(widthInputField.text.ToString(), out width);

        int height = 0;
        int.TryParse(heightInputField.text.ToString(), out height);

        float cellSize = 0f;
        float.TryParse(cellSizeInputField.text.ToString(), out cellSize);

        float x = 0f;
        float.TryParse(originPositionXInputField.text.ToString(), out x);

        float y = 0f;
        float.TryParse(originPositionYInputField.text.ToString(), out y);

        float z = 0f;
        float.TryParse(originPositionZInputField.text.ToString(), out z);

        GridInformation info = new GridInformation(width, height, cellSize, new Vector3(x, y, z));

        // With no listener assigned, the parsed values are dropped.
        OnCreateGridObject?.Invoke(info);
    }
}
