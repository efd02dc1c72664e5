/*
 * Modal message with OK and optional Cancel; each button runs its callback and then destroys the
 * popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopup : MonoBehaviour
{
    [SerializeField] private TMP_Text description;
    [SerializeField] private Button   cancelButton;
    [SerializeField] private Button   okButton;
    [SerializeField] private ContentSizeFitter contentSizeFitter;
    
    public void Config(string description , bool hasCancelButton, Action OnConfirm = default, Action OnCancel = default)
    {
        this.description.text = description;
        cancelButton.gameObject.SetActive(hasCancelButton);

        // Preferred-size vertical fit lets the panel grow with the description.
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        
        // Callbacks default to null and are then skipped; each callback runs before Destroy, which
        // takes effect at the end of the frame.
        cancelButton.onClick.AddListener(() =>
        {
            OnCancel?.Invoke();
            Destroy(gameObject);
        });

        okButton.onClick.AddListener(() =>
        {
            OnConfirm?.Invoke();
            Destroy(gameObject);
        });
    }
}
