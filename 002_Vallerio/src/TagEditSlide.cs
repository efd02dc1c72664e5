/*
 * Tag edit panel exposing title and description inputs plus cancel and save buttons. Once Start
 * wires the buttons, each click emits true on its own UniRx Subject. The input text is not part of
 * the event; it is reached through the TitleInput and DescriptionInput properties.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

public class TagEditSlide : MonoBehaviour, IEditSlide
{
    [SerializeField]
    private TMP_InputField titleInput;
    [SerializeField]
    private TMP_InputField descriptionInput;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button saveButton;

    public TMP_InputField TitleInput => titleInput;
    public TMP_InputField DescriptionInput => descriptionInput;
    public Button CancelButton => cancelButton;
    public Button SaveButton => saveButton;

    public Subject<bool> OnClickCancelSubject = new Subject<bool>();
    public Subject<bool> OnClickSaveSubject = new Subject<bool>();

    // Start is called before the first frame update
    void Start()
    {
        Binding();
    }

    private void Binding()
    {
        cancelButton.onClick.AddListener(OnClickCancelButton);
        saveButton.onClick.AddListener(OnClickSaveButton);
    }

    /// <summary>
    /// Public, so it can be called directly as well as by the button, and either path emits the
    /// same value.
    /// </summary>
    public void OnClickCancelButton()
    {
        OnClickCancelSubject.OnNext(true);
    }
    
    public void OnClickSaveButton()
    {
        OnClickSaveSubject.OnNext(true);
    }
}
