/*
 * Extends the TextMeshPro input field with three visual styles, each setting the text color from a
 * serialized field. Only the focus style shows the border object, and every style call needs
 * border assigned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace ContentStudio
{
public class CustomInputField : TMP_InputField
{
    [SerializeField]
    private Color defaultTextColor;
    [SerializeField]
    private Color hoverTextColor;
    [SerializeField]
    private Color focusTextColor;
    [SerializeField]
    private GameObject border;

    protected override void Awake()
    {
        base.Awake();
    }

    public void SetDefaultStyle()
    {
        textComponent.color = defaultTextColor;
        border.SetActive(false);
    }

    public void SetHoverStyle()
    {
        textComponent.color = hoverTextColor;
        border.SetActive(false);
    }

    public void SetFocusStyle()
    {
        textComponent.color = focusTextColor;
        border.SetActive(true);
    }
}
}
