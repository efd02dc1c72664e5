/*
 * Spinner popup built on PopupView. Config shows a title, a project name and a rotating image.
 * ConfigError swaps the image for an error message and a labeled button. Cancel clicks are
 * forwarded through OnClickCancelBtn.
 */
using TMPro;
using UnityEngine;

public class LoadingPopupView : PopupView
{
    [SerializeField] private TMP_Text popupTitle;
    [SerializeField] private TMP_Text projectName;
    [SerializeField] private TMP_Text description;
    [SerializeField] private int speed = 10;
    [SerializeField] private bool hasButton;

    private float zRot;

    /// <summary>
    /// Overrides the base Awake without calling it, so only this cancel listener is set up here.
    /// </summary>
    protected override void Awake()
    {
        cancelBtn.onClick.AddListener(OnClickCancel);
    }

    private void OnDestroy()
    {
        cancelBtn.onClick.RemoveAllListeners();
    }

    private void Update()
    {
        RotateImage();
    }

    private void RotateImage()
    {
        // The angle grows per frame, not per second: with speed 10 the image turns 10 degrees each
        // frame and completes a turn after 36 frames.
        zRot += 1;
        image.transform.rotation = Quaternion.Euler(0f, 0f, zRot * speed);
    }

    public void Config(string title, string name, bool hasButton)
    {
        popupTitle.text = title;
        projectName.text = name;
        
        image.SetActive(true);
        description.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(hasButton);
    }
    
    public void ConfigError(string title, string errorMessage, string btnText)
    {
        popupTitle.text = title;
        
        projectName.gameObject.SetActive(false);
        
        image.SetActive(false);
        description.gameObject.SetActive(true);
        description.text = errorMessage;

        cancelBtn.gameObject.SetActive(true);
        cancelTxt.text = btnText;
    }

    protected override void OnClickCancel()
    {
        OnClickCancelBtn?.Invoke();
    }
}
