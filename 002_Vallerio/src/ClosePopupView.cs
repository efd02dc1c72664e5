/*
 * Close-confirmation popup that reports which of its three buttons was pressed through
 * OnClickButton, with a title built from a project name. Listeners are added in OnEnable and
 * removed in OnDisable, so disabling and re-enabling does not stack handlers.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClosePopupView : MonoBehaviour
{
    public enum ClosePopupState
    {
        Cancel,
        OK,
        NotSaved,
    }
    
    [SerializeField] private TMP_Text     title;
    [SerializeField] private string       titleText;
    [SerializeField] private Button       cancelButton;
    [SerializeField] private Button       okButton;
    [SerializeField] private Button       notSavedButton;

    public Action<ClosePopupState> OnClickButton;

    private void OnEnable()
    {
        cancelButton.onClick.AddListener(() =>
        {
            OnClickButton?.Invoke(ClosePopupState.Cancel);
        });

        okButton.onClick.AddListener(() =>
        {
            OnClickButton?.Invoke(ClosePopupState.OK);
        });
        
        notSavedButton.onClick.AddListener(() =>
        {
            OnClickButton?.Invoke(ClosePopupState.NotSaved);
        });
    }

    public void Config(string projectName)
    {
        // titleText is a format template with {0} for the project name, e.g. "Close {0}?" with
        // "Demo" gives "Close Demo?"; a malformed template makes String.Format throw.
        title.text = String.Format(titleText, projectName);
    }
    
    private void OnDisable()
    {
        cancelButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();
        notSavedButton.onClick.RemoveAllListeners();
    }
}
