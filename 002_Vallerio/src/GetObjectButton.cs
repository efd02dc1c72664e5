/*
 * Button that carries a numeric tag and a title, shows the title in its child TextMeshPro text,
 * and reports pointer clicks with that tag through OnTapButton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GetObjectButton : MonoBehaviour, IPointerClickHandler
{
    internal System.Action<int, PointerEventData> OnTapButton;

    private Button button;
    private TextMeshProUGUI titleTMPro;
    private int objectTag;
    private string title;

    private void Start()
    {
        button = GetComponent<Button>();
        titleTMPro = button.GetComponentInChildren<TextMeshProUGUI>();

        button.onClick.AddListener(OnClick);
    }

    private void Update()
    {
        // SetupConfiguration can run before Start has found the text, so the title is copied here
        // each frame until the text matches it.
        if (titleTMPro != null && titleTMPro.text != this.title)
            titleTMPro.text = this.title;
    }

    internal void SetupConfiguration(int tag, string title)
    {
        this.objectTag = tag;
        this.title = title;
    }

    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    private void OnClick()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnTapButton?.Invoke(objectTag, eventData);
    }
}
