/*
 * Base popup with cancel and proceed buttons. Each button hides the popup and then raises its
 * callback. Hide destroys the object by default, and subclasses can override the hooks.
 */
using System;
using VallerioUtils;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class PopupView : MonoBehaviour
{
    [SerializeField] protected GameObject             popup;
    [SerializeField] protected GameObject             image;
    [SerializeField] protected Button                 cancelBtn;
    [SerializeField] protected Button                 proceedBtn;
    [SerializeField] protected TextMeshProUGUI        cancelTxt;
    [SerializeField] protected TextMeshProUGUI        proceedTxt;
    
    public Action OnClickProceedBtn;
    public Action OnClickCancelBtn;

    protected virtual void Awake()
    {
        cancelBtn.onClick.AddListener(OnClickCancel);
        proceedBtn.onClick.AddListener(() =>
        {
            Hide();
            
            // Invoked without a null check, so OnClickProceedBtn must be set before the button is
            // pressed; Destroy is deferred to the end of the frame, so this call still runs.
            OnClickProceedBtn.Invoke();
        });
    }

    private void OnDestroy()
    {
        cancelBtn.onClick.RemoveAllListeners();
        proceedBtn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Only sets the labels; the button handlers are unaffected.
    /// </summary>
    public virtual void ConfigButtonText(string cancelTxt, string proceedTxt)
    {
        this.cancelTxt.text  = cancelTxt;
        this.proceedTxt.text = proceedTxt;
    }

    protected virtual void OnClickCancel()
    {
        Hide();

        OnClickCancelBtn?.Invoke();
    }

    public virtual void Hide()
    {
        Destroy(gameObject);
    }
    
    public virtual void Show()
    {
        
    }
}
