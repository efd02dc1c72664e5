/*
 * A recycled list row that shows a place's name and thumbnail and reports its index when tapped.
 * Configuraion stores the shared selection event and fills in the view. The button listener is
 * added on enable and removed on disable, so a pooled row that is turned off and reused holds
 * exactly one listener.
 */
using EnhancedUI.EnhancedScroller;
using VallerioUtils;
using VallerioXR.Place;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AllSpaceScrollCell : EnhancedScrollerCellView
{
    [SerializeField]
    private Image thumbnailImage;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private TextMeshProUGUI subtitle;

    [SerializeField]
    private Button cellTapButton;

    private Event<int?> OnTapCellEvent;

    private void OnEnable()
    {
        cellTapButton.onClick.AddListener(OnTapCell);
    }

    private void OnDisable()
    {
        cellTapButton.onClick.RemoveAllListeners();
    }

    public void Configuraion(Place place, Event<int?> OnTapCell)
    {
        OnTapCellEvent = OnTapCell;
        title.text = place.placeName.ko;

        var imageURL = place.placeImageUrl;
        // With no image URL, the thumbnail from the cell's previous use is cleared.
        if (imageURL != null && imageURL != "")
        {
            Debug.LogWarning(imageURL);
            // Loads the image from the URL straight into the thumbnail Image, with caching turned
            // off.
            Davinci.get().load(imageURL).into(thumbnailImage).setCached(false).start();
        }
        else
        {
            thumbnailImage.sprite = null;
        }
    }

    private void OnTapCell()
    {
        // Does nothing until Configuraion has supplied the event.
        OnTapCellEvent?.DirectInvoke(dataIndex);
    }
}
