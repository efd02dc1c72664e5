/*
 * A list tile for one project: it stays hidden until Configuration fills its preview, title and
 * saved date. On click it reports its index and shows its selection border when the index is not
 * negative.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class ToProjectButton : MonoBehaviour
{
    [SerializeField] Button button;
    [SerializeField] Image bgImage;
    [SerializeField] Image preViewImage;
    [SerializeField] GameObject bgGameObject;
    [SerializeField] int buttonIndex;
    [SerializeField] GameObject border;
    [SerializeField] TextMeshProUGUI titleTMP;
    [SerializeField] TextMeshProUGUI lastSavedTMP;

    public Action<int> OnClickButton;

    void Awake()
    {
        ActiveView(false);
        // Invokes with the index stored by the latest Configuration. The border is only ever shown
        // here, and Configuration hides it again.
        button.onClick.AddListener(() => { OnClickButton?.Invoke(buttonIndex); if (buttonIndex >= 0) border.SetActive(true); });
    }

    void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void Configuration(int buttonIndex, string preViewImageURL, string title, string lastSavedDate)
    {
        this.buttonIndex = buttonIndex;

        // Only null skips loading, and clears the preview from the button's previous use. An empty
        // string is still passed to Davinci.
        if (preViewImageURL != null)
        {
            Davinci.get().load(preViewImageURL).setFadeTime(0).into(preViewImage).start();
        }
        else
        {
            preViewImage.sprite = null;
        }

        titleTMP.text = title;
        lastSavedTMP.text = lastSavedDate;
        border.SetActive(false);
        
        ActiveView(true);
    }

    void ActiveView(bool isActive)
    {
        Color tempColor = bgImage.color;
        // Only alpha changes, so the background keeps its color while hidden.
        tempColor.a = isActive ? 1 : 0;
        bgImage.color = tempColor;

        preViewImage.gameObject.SetActive(isActive);
        bgGameObject.SetActive(isActive);
    }
}
