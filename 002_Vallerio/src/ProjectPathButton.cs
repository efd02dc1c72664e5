/*
 * One breadcrumb button in the path bar. updateUI stores the index and text and works out a width
 * from the text's preferred width. The RectTransform is resized on the next Start or Update, not
 * at once, because rectTransform is only fetched in Start. Taps send the stored index through
 * OnTapButton.
 */
using VallerioUtils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProjectPathButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI title;

    private Button button;

    private RectTransform rectTransform;

    private int? index;

    private float preferredWidth;
    private bool isUpdate = false;

    public readonly Event<int?> OnTapButton = new(null);

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        button = GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            OnTapButton.DirectInvoke(index);
        });

        UpdateRectTransform();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateRectTransform();
    }

    public void updateUI(int index, string pathName)
    {
        this.index = index;
        title.text = pathName;
        // Adds 20 units of padding, so text 80 wide gives a button 100 wide.
        preferredWidth = title.preferredWidth + 20;
        isUpdate = true;
    }

    private void UpdateRectTransform()
    {
        if (isUpdate)
        {
            rectTransform.sizeDelta = new Vector2(preferredWidth, rectTransform.sizeDelta.y);
            isUpdate = false;
        }
    }
}
