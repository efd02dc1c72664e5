/*
 * A section tab button that exposes its click event and switches between two looks. When selected,
 * the indicator shows and the title is white; when deselected, the indicator hides and the title
 * is gray. It starts deselected and drops all click listeners when destroyed.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProjectListSectionButton : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private TextMeshProUGUI titleTMP;

    [SerializeField]
    private Image selectedIndicatorImage;
    public Button.ButtonClickedEvent OnClick => button.onClick;

    private void Awake()
    {
        DeSelected();
    }

    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }

    public void Selected()
    {
        selectedIndicatorImage.gameObject.SetActive(true);

        titleTMP.color = ColorsSO.Object.CS_White;
    }

    public void DeSelected()
    {
        selectedIndicatorImage.gameObject.SetActive(false);

        titleTMP.color = ColorsSO.Object.CS_Gray800;
    }
}
