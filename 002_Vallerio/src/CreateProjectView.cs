/*
 * Collects a project name and enables the create button only while the trimmed name is non-empty.
 * The trimmed name is passed through OnClickCreate when the button is clicked or Submit is
 * pressed. Cancel clears the field, hides the view and then raises OnClickCancel.
 * OnNameInputValueChanged is public so the input field can call it on each edit; it recomputes
 * isValid, which Update also reads.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateProjectView : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField nameInput;
    [SerializeField]
    private GameObject validateTextGO;
    private Color createTextColor = Color.white;
    private bool isValid;

    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button createButton;
    [SerializeField]
    private TMP_Text createText;

    public TMP_InputField NameInput => nameInput;
    private string SpaceName => nameInput.text.Trim();
    public Action<string> OnClickCreate;
    public Action OnClickCancel;
    public Button CreateButton => createButton;

    private void Awake()
    {
        cancelButton.onClick.AddListener(() =>
        {
            ClearInputField();
            Hide();
            OnClickCancel?.Invoke();
        });

        createButton.onClick.AddListener(() =>
        {
            OnClickCreate?.Invoke(SpaceName);
        });

        // The inspector color is captured before the first state update so that later alpha
        // changes keep its RGB.
        createTextColor = createText.color;
        OnNameInputValueChanged();
    }

    private void OnDestroy() 
    {
        cancelButton.onClick.RemoveAllListeners();
        createButton.onClick.RemoveAllListeners();
    }

    private void Update()
    {
        // Submit is acted on only while isValid holds, so a whitespace-only name such as "   "
        // (trimmed to "") cannot be submitted from the keyboard.
        if(Input.GetButtonDown("Submit") && isValid == true)
        {
            OnClickCreate?.Invoke(SpaceName);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        nameInput.ActivateInputField();
        OnNameInputValueChanged();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnNameInputValueChanged()
    {
        ValidationCheck();
        SetCreateButtonState(isValid);
    }

    private void ValidationCheck()
    {
        isValid = !string.IsNullOrEmpty(SpaceName);
    }

    private void SetCreateButtonState(bool isValid)
    {
        createButton.interactable = isValid;
        // Only alpha changes: a valid name shows the label at full opacity and an invalid one at
        // 0.3.
        createTextColor.a = isValid ? 1 : 0.3f;
        createText.color = createTextColor;
    }

    private void ClearInputField()
    {
        nameInput.text = string.Empty;
    }
}
