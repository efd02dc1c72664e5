/*
 * Builds the row of breadcrumb buttons from a list of detail views and forwards their taps as one
 * event. Each button carries its view's ViewTag and current title, so a tap sends index 0 for the
 * root page. Configuraion does nothing while buttons exist, so ClearProjectPathView has to run
 * before a new path can be built.
 */
using System.Collections.Generic;
using VallerioUtils;
using UnityEngine;

public class ProjectPathView : MonoBehaviour
{
    [SerializeField]
    private GameObject projectPathButtonPrefabs;

    private readonly List<ProjectPathButton> buttons = new();

    public Event<int?> OnTapPathButton = new(null);

    public void Configuraion(List<DetailView> detailViews, int tag)
    {
        // Keeps the first path built and ignores later calls until the bar is cleared.
        if (buttons.IsEmpty() == false) return;

        detailViews.ForEach(detailView =>
        {
            ProjectPathButton projectPathButton = Instantiate(projectPathButtonPrefabs, transform).GetComponent<ProjectPathButton>();
            projectPathButton.updateUI(detailView.ViewTag, detailView.TitleText.text);

            projectPathButton.OnTapButton.AddObserver(this, tag =>
            {
                OnTapPathButton.Post(tag);
            });

            buttons.Add(projectPathButton);
        });
    }

    public void ClearProjectPathView()
    {
        if (buttons.IsEmpty()) return;

        buttons.ForEach(x =>
        {
            // Detaches this view's observers from each button before the objects are destroyed.
            x.OnTapButton.RemoveAllObserver(this);
        });

        transform.DestroyAllChildren();
        buttons.Clear();
    }
}
