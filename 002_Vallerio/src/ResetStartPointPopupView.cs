/*
 * Confirmation popup for a new tour start point. Show writes the POV name into the text and
 * activates the popup. Done and Cancel run the callbacks stored by Configuration and then hide the
 * popup. Because Show activates the object first, Start has registered the listeners before any
 * button can be clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResetStartPointPopupView : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI descriptionText;

    [SerializeField] Button doneButton;
    [SerializeField] Button cancelButton;

    Action onClickDoneButton;
    Action onClickCancelButton;

    void Start()
    {
        doneButton.onClick.AddListener(() =>
        {
            onClickDoneButton?.Invoke();
            // The popup is active whenever a button can be clicked, so flipping activeSelf hides
            // it.
            gameObject.SetActive(!gameObject.activeSelf);
        });

        cancelButton.onClick.AddListener(() =>
        {
            onClickCancelButton?.Invoke();
            gameObject.SetActive(!gameObject.activeSelf);
        });
    }

    private void OnDestroy()
    {
        doneButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
    }

    public void Configuration(Action OnClickDone, Action OnClickCancel)
    {
        this.onClickDoneButton = OnClickDone;
        this.onClickCancelButton = OnClickCancel;
    }

    public void Show(string povName)
    {
        descriptionText.text = "Tour will now start from " + povName;
        gameObject.SetActive(true);
    }
}
