/*
 * Shows one menu row from a ProgramMenuAttribute: the title, a state indicator for Toggle items, a
 * sub-menu arrow for HasDepth items and a divider after the last item of a group. Clicking the
 * background reports the row's view index through the callback given to Configuartion.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuItemView : MonoBehaviour
{
    [SerializeField] Button bgButton;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] GameObject stateIndicator;
    [SerializeField] Button subMenuButton;
    [SerializeField] GameObject divider;
    [SerializeField] Image disableImage;
    int viewIndex;

    public Action<int> OnClickView;

    void Awake()
    {
        // The lambda reads viewIndex and OnClickView when clicked, so values set by a later
        // Configuartion call take effect.
        bgButton.onClick.AddListener(() => OnClickView?.Invoke(viewIndex));
    }

    void OnDestroy()
    {
        bgButton.onClick.RemoveAllListeners();
    }

    public void Configuartion(int viewIndex, ProgramMenuAttribute attribute, Action<int> onClickItemView)
    {
        this.viewIndex = viewIndex;
        title.text = attribute.description;
        stateIndicator.gameObject.SetActive(attribute.itemType == MenuItemType.Toggle);
        subMenuButton.gameObject.SetActive(attribute.itemType == MenuItemType.HasDepth);
        divider.SetActive(attribute.isLastOfGroup);
        OnClickView = onClickItemView;
    }

    public void SetIndicatorVisibility(bool isViewShown)
    {
        stateIndicator.gameObject.SetActive(isViewShown);
    }

    public void SetButtonInteractable(bool isInteractable)
    {
        // Not interactable shows the disable image overlay.
        disableImage.gameObject.SetActive(!isInteractable);
    }
}
